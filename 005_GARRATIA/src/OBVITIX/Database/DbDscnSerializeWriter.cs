/*
 * Stores text lines as rows of an ObjectSerialize table under one id and reads them back. The
 * writer opens a connection from the configuration chosen with an empty name list, starts a
 * transaction and deletes the id's earlier rows before any WriteLine. Each line becomes one row
 * numbered by seq from 0; Close commits, and Dispose rolls back if Close never ran. The reader
 * queries the rows ordered by seq and keeps one row read ahead so it knows when it is done.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Text;
using OBVITIX.Database;
using OBVITIX.Database.Config;

namespace OBVITIX.Database {
	public class DbDscnSerializeWriter : TextWriter {
		private Connection	mDatabase;
		private string		mId;
		private int			mSeq;
		private bool		tran;
		private Command		command;

		public DbDscnSerializeWriter(string id) {
			ConnectionConfigElement cfg = ConnectionConfigFactory.GetConfig(new string[] {});
			mDatabase = ConnectionFactory.GetConnection(cfg);
			mId = id;
			init();
		}

		protected void init() {
			mSeq = 0;
			mDatabase.Open();
			mDatabase.BeginTransaction();
			tran = true;
			// The insert command is prepared once, and WriteLine sets its three parameters again
			// on each call.
			command = new Command("insert into ObjectSerialize(id,seq,objectValue) values(@id,@seq,@value)", CommandType.Text);
			command.SetParameter(new Parameter("@id", DbType.String));
			command.SetParameter(new Parameter("@seq", DbType.Int32));
			command.SetParameter(new Parameter("@value", DbType.String));
			// clean old data
			Command cmd = new Command("delete ObjectSerialize where id=@id", CommandType.Text);
			cmd.SetParameter(new Parameter("@id", DbType.String, mId));
			mDatabase.ExecuteUpdate(cmd);
		}

		#region implemented abstract members of TextWriter

		public override Encoding Encoding {
			get {
				throw new Exception("The method or operation is not implemented.");
			}
		}

		public override void WriteLine(string value) {
			command.SetParameter(new Parameter("@id", DbType.String, mId));
			command.SetParameter(new Parameter("@seq", DbType.Int32, mSeq));
			command.SetParameter(new Parameter("@value", DbType.String, value));
			mDatabase.ExecuteUpdate(command);
			// seq counts lines from 0, so three WriteLine calls store seq 0, 1 and 2, which the
			// reader returns in that order.
			mSeq++;
		}

		public override void Close() {
			mDatabase.CommitTransaction();
			tran = false;
			base.Close();
		}

		protected override void Dispose(bool disposing) {
			// tran is still true only if Close did not commit, so uncommitted rows are rolled back
			// before the connection is disposed.
			if (tran) mDatabase.RollbackTransaction();
			mDatabase.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}

	public class DbDscnSerializeReader : TextReader {
		private Connection		mDatabase;
		private string			mId;
		private Command			command;
		private DbDataReader	mDataReader;
		private bool			EOF=false;

		public DbDscnSerializeReader(string id) {
			ConnectionConfigElement cfg = ConnectionConfigFactory.GetConfig(new string[] {});
			mDatabase = ConnectionFactory.GetConnection(cfg);
			mId = id;
			init();
		}

		protected virtual void init() {
			mDatabase.Open();
			command = new Command("select * from ObjectSerialize where id=@id order by seq", CommandType.Text);
			command.SetParameter(new Parameter("@id", DbType.String, mId));
			mDataReader = mDatabase.ExecuteReader(command);
			// Reads the first row ahead; EOF is true at once when the id has no rows.
			EOF = !mDataReader.Read();
		}

		#region implemented abstract members of TextReader

		public override string ReadLine() {
			if (EOF) return null;
			// Returns the current row's value, then advances so that EOF shows whether another
			// line exists.
			string val = (string)mDataReader["objectValue"];
			EOF = !mDataReader.Read();
			return val;
		}

		public override int Peek () {
			// Signals only whether a line remains, using 1 rather than the next character code.
			return EOF?-1:1;
		}

		public override void Close() {
			mDataReader.Close();
			base.Close();
		}

		protected override void Dispose (bool disposing) {
			mDatabase.Dispose();
			base.Dispose (disposing);
		}
		#endregion
	}
}
