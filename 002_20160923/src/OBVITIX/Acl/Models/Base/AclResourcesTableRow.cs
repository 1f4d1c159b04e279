/*
 * Holds the eight columns of one resource row and converts them to and from database forms.
 * SetValue and GetValue work by column name. The two DataRow Map overloads read only the columns
 * the result table contains, and the IDataReader overload reads by fixed position. Each Map marks
 * the object as not new, because its values came from a stored row. Clone and CopyFrom copy the
 * column values together with the IsNew, IsModified and IsDeleted flags.
 */
using System;
using System.Data;
using OBVITIX.Models;
using OBVITIX.Util;

namespace OBVITIX.Acl.Models.Base
{
	[Serializable]
	public class AclResourcesTableRow : Entity, ICloneable
	{
		protected Int32 _id;
		protected String _name;
		/// <summary>
		/// Nullable, so a row can exist without bounds; the constructor leaves both null.
		/// </summary>
		protected Nullable<Int32> _leftSide;
		protected Nullable<Int32> _rightSide;
		protected String _description;
		protected Int32 _deleted;
		/// <summary>
		/// Typed as Object, and filled through DateUtil.DateValue in both SetValue and Map.
		/// </summary>
		protected Object _createdAt;
		protected Object _modifiedAt;

		public Int32 id { get { return _id; } set { _id = value; } }
		public String name { get { return _name; } set { _name = value; } }
		public Nullable<Int32> leftSide { get { return _leftSide; } set { _leftSide = value; } }
		public Nullable<Int32> rightSide { get { return _rightSide; } set { _rightSide = value; } }
		public String description { get { return _description; } set { _description = value; } }
		public Int32 deleted { get { return _deleted; } set { _deleted = value; } }
		public Object createdAt { get { return _createdAt; } set { _createdAt = value; } }
		public Object modifiedAt { get { return _modifiedAt; } set { _modifiedAt = value; } }

		public AclResourcesTableRow() : base()
		{
			_id = 0;
			_name = "";
			_leftSide = null;
			_rightSide = null;
			_description = "";
			_deleted = 0;
			_createdAt = null;
			_modifiedAt = null;
		}

		public override void SetValue(String name, Object value)
		{
			// Names are compared exactly, with the database column spelling; an unknown name is
			// ignored without error.
			if (name == "id")
			{
				_id = NumberUtil.Value<Int32>(value);
			}
			else if (name == "name")
			{
				_name = StringUtil.StringValue(value);
			}
			else if (name == "left_side")
			{
				_leftSide = NumberUtil.Value<Nullable<Int32>>(value);
			}
			else if (name == "right_side")
			{
				_rightSide = NumberUtil.Value<Nullable<Int32>>(value);
			}
			else if (name == "description")
			{
				_description = StringUtil.StringValue(value);
			}
			else if (name == "deleted")
			{
				_deleted = NumberUtil.Value<Int32>(value);
			}
			else if (name == "created_at")
			{
				_createdAt = DateUtil.DateValue(value);
			}
			else if (name == "modified_at")
			{
				_modifiedAt = DateUtil.DateValue(value);
			}
		}

		public override Object GetValue(String name)
		{
			// Unknown names return null, the same value a null left_side, right_side or timestamp
			// returns, so null alone does not show that a name was unknown.
			if (name == "id") return _id;
			else if (name == "name") return _name;
			else if (name == "left_side") return _leftSide;
			else if (name == "right_side") return _rightSide;
			else if (name == "description") return _description;
			else if (name == "deleted") return _deleted;
			else if (name == "created_at") return _createdAt;
			else if (name == "modified_at") return _modifiedAt;
			else return null;
		}

		/// <summary>
		/// This creates the base type; a subclass overrides it so that the copy keeps the subclass
		/// type.
		/// </summary>
		public virtual Object Clone()
		{
			AclResourcesTableRow clone = new AclResourcesTableRow();

			clone.CopyFrom(this);

			return clone;
		}

		public virtual void CopyFrom(AclResourcesTableRow source)
		{
			this.id = source.id;
			this.name = source.name;
			this.leftSide = source.leftSide;
			this.rightSide = source.rightSide;
			this.description = source.description;
			this.deleted = source.deleted;
			this.createdAt = source.createdAt;
			this.modifiedAt = source.modifiedAt;
			this.IsNew = source.IsNew;
			this.IsModified = source.IsModified;
			this.IsDeleted = source.IsDeleted;
		}

		public override void Map(DataRow row)
		{
			DataColumnCollection columns = row.Table.Columns;

			// A column missing from the result leaves its field unchanged, so mapping a partial
			// query onto a new object keeps the constructor defaults for the other fields.
			if (columns.Contains("id"))
			{
				_id = NumberUtil.Value<Int32>(row["id"]);
			}
			if (columns.Contains("name"))
			{
				_name = StringUtil.StringValue(row["name"]);
			}
			if (columns.Contains("left_side"))
			{
				_leftSide = NumberUtil.Value<Nullable<Int32>>(row["left_side"]);
			}
			if (columns.Contains("right_side"))
			{
				_rightSide = NumberUtil.Value<Nullable<Int32>>(row["right_side"]);
			}
			if (columns.Contains("description"))
			{
				_description = StringUtil.StringValue(row["description"]);
			}
			if (columns.Contains("deleted"))
			{
				_deleted = NumberUtil.Value<Int32>(row["deleted"]);
			}
			if (columns.Contains("created_at"))
			{
				_createdAt = DateUtil.DateValue(row["created_at"]);
			}
			if (columns.Contains("modified_at"))
			{
				_modifiedAt = DateUtil.DateValue(row["modified_at"]);
			}

			this.IsNew = false;
		}

		public override void Map(DataRow row, String alias)
		{
			DataColumnCollection columns = row.Table.Columns;

			// Each column is named as the alias, two underscores and the column name: with alias
			// r, id is read from r__id. This lets several entities be mapped from one joined row.
			if (columns.Contains(alias + "__id"))
			{
				_id = NumberUtil.Value<Int32>(row[alias + "__id"]);
			}
			if (columns.Contains(alias + "__name"))
			{
				_name = StringUtil.StringValue(row[alias + "__name"]);
			}
			if (columns.Contains(alias + "__left_side"))
			{
				_leftSide = NumberUtil.Value<Nullable<Int32>>(row[alias + "__left_side"]);
			}
			if (columns.Contains(alias + "__right_side"))
			{
				_rightSide = NumberUtil.Value<Nullable<Int32>>(row[alias + "__right_side"]);
			}
			if (columns.Contains(alias + "__description"))
			{
				_description = StringUtil.StringValue(row[alias + "__description"]);
			}
			if (columns.Contains(alias + "__deleted"))
			{
				_deleted = NumberUtil.Value<Int32>(row[alias + "__deleted"]);
			}
			if (columns.Contains(alias + "__created_at"))
			{
				_createdAt = DateUtil.DateValue(row[alias + "__created_at"]);
			}
			if (columns.Contains(alias + "__modified_at"))
			{
				_modifiedAt = DateUtil.DateValue(row[alias + "__modified_at"]);
			}

			this.IsNew = false;
		}

		public override void Map(IDataReader reader)
		{
			// Reads by position, so the reader's columns must come in the order id, name,
			// left_side, right_side, description, deleted, created_at, modified_at.
			_id = NumberUtil.Value<Int32>(reader [0]);
			_name = StringUtil.StringValue(reader [1]);
			_leftSide = NumberUtil.Value<Nullable<Int32>>(reader [2]);
			_rightSide = NumberUtil.Value<Nullable<Int32>>(reader [3]);
			_description = StringUtil.StringValue(reader [4]);
			_deleted = NumberUtil.Value<Int32>(reader [5]);
			_createdAt = DateUtil.DateValue(reader [6]);
			_modifiedAt = DateUtil.DateValue(reader [7]);

			this.IsNew = false;
		}
	}
}
