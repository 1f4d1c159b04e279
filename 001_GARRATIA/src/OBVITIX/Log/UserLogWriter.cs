/*
 * Writes each log entry to its own file under a per-user, per-day directory tree. Init reads
 * baseDir and an optional baseName from a semicolon-separated config string and gets the file
 * system from FileSystemFactory. Write and WriteCaptured then call createDirectory to build
 * baseDir/yyyy/yyyyMM/yyyyMMdd/user and getWriter to open a file named from the timestamp, level,
 * module and method, and they close the writer after writing. When a file cannot be opened,
 * getWriter pauses and retries, then moves on to numbered file names, and finally throws.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using OBVITIX.IO;

namespace OBVITIX.Log
{
    /// <summary>
    /// ユーザー別ログファイル書き出し用クラス
    /// 
    /// Configは以下で
    /// 
    /// UserLogWriter,OBVITIX=Log.UserLogWriter,baseDir=C:\TEMP;
    /// 
    /// ユーザー名= "anonymous"
    /// 
    /// と認められるケースは"anonymous"という名称のディレクトリに吐き出す
    /// </summary>
    public class UserLogWriter : LogWriter
    {
        /// <summary>
        /// 同一ファイル書き込みロック時の最大ループ時のスリープ時間
        /// </summary>
        private const int SLEEP_TIME = 50;

        /// <summary>
        /// リトライ最大回数
        /// </summary>
        private const int RETRY_TIMES_MAX = 5;

        /// <summary>
        /// ログファイル格納ディレクトリ
        /// </summary>
        private string baseDir;

        /// <summary>
        /// ファイル名に使用されるベースの文字列
        /// </summary>
        private string baseName;

        /// <summary>
        /// ファイルシステム
        /// </summary>
        private FileSystem fileSystem;

        /// <summary>
        /// 初期化を行います
        /// </summary>
        /// <param name="configString">configの値(セミコロン区切り)</param>
        public override void Init(string configString)
        {
            // Each setting is split on "=", and only kv[1] is kept, so a value containing a second
            // "=" is cut at it. Keys other than baseDir and baseName are ignored.
            string[] settings = configString.Split(';');
            foreach (string setting in settings)
            {
                string[] kv = setting.Split('=');
                if (kv[0] == "baseDir")
                {
                    //ディレクトリ
                    this.baseDir = kv[1];
                }
                else if (kv[0] == "baseName")
                {
                    //ファイル名のBase
                    this.baseName = kv[1];
                }
            }

            // Init must run before any write, because fileSystem and baseDir are set only here.
            this.fileSystem = FileSystemFactory.GetInstance();
        }

        /// <summary>
        /// 保存ディレクトリを作成する
        /// </summary>
        /// <param name="userId">ユーザーID</param>
        /// <returns>作成したファイル</returns>
        private string createDirectory(string userId)
        {
            // Null or empty user ids share the "anonymous" directory.
            if (string.IsNullOrEmpty(userId)) userId = "anonymous";

            if (!this.fileSystem.DirectoryExists(this.baseDir))
            {
                this.fileSystem.CreateDirectory(this.baseDir);
            }

            DateTime nowTime = DateTime.Now;
            // The path is built from the current clock, not from an entry's captured time. The
            // returned combined path is the directory the log file is opened in.
            string dir = this.fileSystem.CreateDirectory(this.baseDir, nowTime.ToString("yyyy"), nowTime.ToString("yyyyMM"), nowTime.ToString("yyyyMMdd"), userId);

            return dir;
        }

        /// <summary>
        /// ファイル保存のためのストリームライターをかえす
        /// </summary>
        /// <param name="dir">保存ディレクトリ</param>
        /// <param name="logTime">ログ取得中</param>
        /// <param name="level">ログレベル</param>
        /// <param name="moduleName">モジュール名</param>
        /// <param name="methodName">メソッド名</param>
        /// <returns></returns>
        private StreamWriter getWriter(string dir, DateTime logTime, LogLevel level, string moduleName, string methodName)
        {
            //ストリームを作る
            FileStream tstream = null;
            StreamWriter twriter = null;

            int retryCounter = 0;
            int retryDirNoCounter = 0;

            while (twriter == null)
            {
                try
                {
                    //ちょっと書き込むだけなので、書き込み失敗しそうなときはあきらめて次のファイルをすぐ作る
                    string fileName = this.getTraceFileName(logTime, retryDirNoCounter, level, moduleName, methodName);
                    // FileShare.None makes the open fail while another writer holds the same file,
                    // which sends control to the retry logic. FileMode.Append creates the file if
                    // it is absent.
                    tstream = new FileStream(Path.Combine(dir, fileName), FileMode.Append, FileAccess.Write, FileShare.None);
                    twriter = new StreamWriter(tstream);
                    break;
                }
                catch
                {
                    //NOP
                }

                // Each name gets six tries, because the counter must exceed RETRY_TIMES_MAX of 5,
                // with a 50 ms sleep after each failure before the suffix number rises. Suffixes 0
                // through 10 are tried, so 66 attempts and about 3.25 seconds of sleeping pass
                // before the exception.
                retryCounter++;
                if (retryCounter > RETRY_TIMES_MAX)
                {
                    //書き込めない場合、末尾に枝番を追加する
                    retryDirNoCounter++;
                    if (retryDirNoCounter > 10)
                    {
                        //10件ためしてダメだったらあきらめる
                        break;
                    }
                    retryCounter = 0;
                }
                Thread.Sleep(SLEEP_TIME);                                                        // 書き込み取得できなかったら、待ち時間を入れる
            }

            // Reached only through the break taken when the suffix counter passes 10.
            if (twriter == null) throw new Exception("trace file cannot be created " + dir);
            return twriter;
        }

        /// <summary>
        /// ファイルパスを作成する
        /// </summary>
        /// <param name="logTime">ログ取得中</param>
        /// <param name="num">枝番</param>
        /// <param name="level">ログレベル</param>
        /// <param name="moduleName">モジュール名</param>
        /// <param name="methodName">メソッド名</param>
        /// <returns></returns>
        private string getTraceFileName(DateTime logTime, int num, LogLevel level, string moduleName, string methodName)
        {
            string comNum = "";

            // The suffix appears only from the second name on, as two digits: num 3 gives "-03".
            if (num > 0)
                comNum = "-" + num.ToString("00");

            string fileName = "";
            if (!string.IsNullOrEmpty(baseName))
                fileName = fileName + baseName + ".";

            // Gives baseName.yyyyMMdd_HHmmssfff-level-module-method.log. Entries in the same
            // millisecond with the same level, module and method share a name, and Append then
            // adds them to that file.
            fileName = fileName + logTime.ToString("yyyyMMdd_HHmmssfff") +
                "-" + level.ToString() + "-" + moduleName + "-" + methodName + comNum + ".log";

            return fileName;
        }

        /// <summary>
        /// ログを出力する
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="userId">ユーザーID</param>
        /// <param name="moduleName">モジュール名</param>
        /// <param name="methodName">メソッド名</param>
        /// <param name="message">メッセージ</param>
        public override void Write(LogLevel level, string userId, string moduleName, string methodName, string message)
        {
            //保存ディレクトリを作成する
            string dir = this.createDirectory(userId);

            //タイムスタンプ
            DateTime logTime = DateTime.Now;

            //ストリームを作る
            StreamWriter twriter = this.getWriter(dir, logTime, level, moduleName, methodName);

            //書き込む
            twriter.Write(logTime.ToString("yyyy/MM/dd HH:mm:ss.fff"));
            twriter.Write(" ");
            twriter.WriteLine(message);

            // Closing the StreamWriter also closes its FileStream, which releases the exclusive
            // share for the next writer.
            twriter.Close();
        }

        /// <summary>
        /// キャプチャしたログのリストを書き込む
        /// </summary>
        /// <param name="items">キャプチャしたログのリスト</param>
        public override void WriteCaptured(IEnumerable<LogCaptureItem> items)
        {
            // One timestamp, taken before the loop, names the file for the whole batch.
            DateTime now = DateTime.Now;
            StreamWriter twriter = null;

            String dir;

            foreach (LogCaptureItem item in items)
            {
                // The directory and file are chosen from the first item only. Every later item
                // goes to the same file, even if its user or level differs.
                if (twriter == null)
                {
                    dir = this.createDirectory(item.userId);

                    twriter = this.getWriter(dir, now, item.level, item.moduleName, item.methodName);
                }
                twriter.Write(item.capturedTime.ToString("yyyy/MM/dd HH:mm:ss.fff"));
                twriter.Write("\t");
                // Each captured item takes three lines: time and bracketed level, then
                // module#method, then the message. The last two lines are indented by a tab.
                twriter.WriteLine("[" + item.level.ToString() + "]");
                twriter.Write("\t");
                twriter.WriteLine(item.moduleName + "#" + item.methodName);
                twriter.Write("\t");
                twriter.WriteLine(item.message);
            }
            // For an empty sequence no writer is opened, so no directory or file is created.
            if (twriter != null) twriter.Close();
        }
    }
}
