/*
 * Writes trace messages to a dated log file named from the baseDir and baseName attributes. Each
 * Write or WriteLine opens the file for append through getWriter, writes, then calls Close, which
 * flushes, closes and clears _currentWriter. The file is therefore held only during a single
 * write, and the next call reopens it. When the file is locked, getWriter retries and then moves
 * on to numbered file names.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace OBVITIX.Log
{
   public class LogTraceListener : TraceListener
  {
public LogTraceListener() : base()
{
    _baseDir = "";
    _baseName = "";
    _currentWriter = null;
}

public LogTraceListener(String name) : base()
{
    _baseDir = "";
    _baseName = "";
    _currentWriter = null;
}

public override void Close()
{
    if (_currentWriter != null)
    {
        _currentWriter.Flush();
        _currentWriter.Close();
        _currentWriter = null;
    }
    base.Close();
}

public override void Flush()
{
    if (_currentWriter != null)
    {
        _currentWriter.Flush();
    }
    base.Flush();
}

protected override void Dispose(bool disposing)
{
    base.Dispose(disposing);
}

protected override string[] GetSupportedAttributes()
{
    // Declares which attributes the configuration may set on this listener; getTraceFileName reads
    // them through Attributes.
    return (new string[] { "baseDir", "baseName" });
}

// トレースファイルへの書き込み用ライタを取得する
private StreamWriter getWriter() {
    if (_currentWriter != null) return _currentWriter;
    // 書き込むファイル名を作る
    string fname = this.getTraceFileName(0);
    FileStream fs = null;
    StreamWriter sw = null;
    int dupcount = 0;
    int loopcount = 0;
    
    while (sw == null) {
        try {
            // FileShare.None makes a second writer, in this or another process, fail here instead
            // of interleaving lines.
            fs = new FileStream(fname, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.None);
            sw = new StreamWriter(fs);
        }
        catch (Exception) {
            // ファイルに書けないので一定時間待って再試行する
            // 　サーバが２台で、お互いに保持しあう可能性もあるので。
            
        }
        if (sw != null) {
            break;
        }
        // ファイルに書けないので一定時間待つ　100msec
        dupcount++;
        // Eleven failed attempts 100 ms apart on one name switch to the next numbered name. After
        // names -01 to -10 also fail (121 attempts, about 12 seconds), the loop gives up and the
        // exception below is thrown.
        if (dupcount > 10) {
            loopcount++;
            if (loopcount > 10 ){
                // しかたないので終了する
                break;
            }
            // 同時書き込みの可能性が低くなる次のファイル名を作る
            fname = this.getTraceFileName(loopcount);
            dupcount = 0;
        }
        System.Threading.Thread.Sleep(100);
    }
    if (sw == null ) throw new Exception("trace file cannot be created " + _baseDir + "/" + _baseName);
    _currentWriter = sw;
    return sw;
}

public override void Write(string message) {
    using(StreamWriter writer = getWriter()) {
        writer.Write(message);
        this.Close();
    }
}
public override void WriteLine(string message)
{
    using (StreamWriter writer = getWriter())
    {
        if ((message != null) && (message != ""))
        {
            // Empty or null messages are not written, though the file is still opened and, if
            // absent, created.
            writer.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.ffffff") + "\t" + message);
        }
        this.Close();
    }
}

public override void WriteLine(string message, String category) {
    
    using (StreamWriter writer = getWriter()) {
      if ((message != null) && (message != ""))
      {
        writer.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.ffffff") + "\t[" + category + "]\t" + message);
      }
      this.Close();
    }
}

// トレースファイルのファイル名を作成して返す
private string getTraceFileName(int num) {
    // Attributes are read here on first use rather than in the constructor, then cached in the
    // fields.
    if (_baseDir == "") _baseDir = Attributes["baseDir"];
    if (_baseName == "") _baseName = Attributes["baseName"];
    
    // 番号を付けてファイル名を一意にする
    string dupnum = "";
    // With baseName "app" and num 3, the name is app.yyyyMMdd-03.log for the current date. A num
    // of 0 adds no suffix, and an empty baseName drops the leading part and its dot.
    if (num > 0) dupnum = "-" + num.ToString("00");
    string filename = "";
    if (_baseName != "") filename += _baseName + ".";
    filename += DateTime.Now.ToString("yyyyMMdd") + dupnum + ".log";
    string path = System.IO.Path.Combine(_baseDir, filename);

    // パスの存在を確認して無ければ作る
    if (!System.IO.Directory.Exists(_baseDir)) System.IO.Directory.CreateDirectory(_baseDir);
    return path;
}

// メンバ変数
private string _baseName;
private string _baseDir;
private StreamWriter _currentWriter;
  }
}
