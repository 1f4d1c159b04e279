using System;
using System.IO;
using System.Text;

namespace OBVITIX.IO
{
    /// <summary>
    /// IOモジュールのファイルシステムの基底クラスです。
    /// </summary>
    public abstract class FileSystem
    {
        /// <summary>
        /// バイナリを書き込みます。
        /// </summary>
        /// <returns>書き込んだバイト数</returns>
        public abstract int WriteBinary(string path, byte[] buffer, FileMode mode);

        /// <summary>
        /// テキストを書き込みます。
        /// </summary>
        /// <returns>書き込んだ文字数</returns>
        public abstract int WriteText(string path, string buffer, FileMode mode);

        /// <summary>
        /// テキストを指定したエンコーディングで書き込みます。
        /// </summary>
        /// <returns>書き込んだ文字数</returns>
        public abstract int WriteText(string path, string buffer, FileMode mode, Encoding encoding);

        /// <summary>
        /// テキストをShift_JISで書き込みます。
        /// </summary>
        /// <returns>書き込んだ文字数</returns>
        public abstract int WriteTextShiftJIS(string path, string buffer, FileMode mode);

        /// <summary>
        /// テキストを読み込みます。
        /// </summary>
        public abstract string ReadText(string path, FileMode mode);

        /// <summary>
        /// テキストを指定したエンコーディングで読み込みます。
        /// </summary>
        public abstract string ReadText(string path, FileMode mode, Encoding encoding);

        /// <summary>
        /// テキストをShift_JISで読み込みます。
        /// </summary>
        public abstract string ReadTextShiftJIS(string path, FileMode mode);

        /// <summary>
        /// バイナリを読み込みます。
        /// </summary>
        public abstract byte[] ReadBinary(string path, FileMode mode);

        /// <summary>
        /// ファイルの属性を設定します。
        /// </summary>
        public abstract void SetAttribute(string path, int attr);

        /// <summary>
        /// ファイルの属性を取得します。
        /// </summary>
        public abstract int GetAttribute(string path);

        /// <summary>
        /// ファイルをコピーします。
        /// </summary>
        public abstract void CopyFile(string src, string dst);

        /// <summary>
        /// ファイルをコピーします。
        /// </summary>
        /// <param name="overwrite">上書きする場合true</param>
        public abstract void CopyFile(string src, string dst, bool overwrite);

        /// <summary>
        /// ファイルを削除します。
        /// </summary>
        public abstract void DeleteFile(string path);

        /// <summary>
        /// ファイルが存在するか確認します。
        /// </summary>
        public abstract bool FileExists(string path);

        /// <summary>
        /// ファイルを移動します。
        /// </summary>
        public abstract void MoveFile(string src, string dst);

        /// <summary>
        /// フォルダを作成します。specを指定すると、その下に順にフォルダを作成します。
        /// </summary>
        /// <returns>最後に作成したフォルダのパス</returns>
        public abstract string CreateDirectory(string path, params string[] spec);

        /// <summary>
        /// フォルダを移動します。
        /// </summary>
        public abstract void MoveDirectory(string src, string dst);

        /// <summary>
        /// フォルダを削除します。
        /// </summary>
        public abstract void DeleteDirectory(string path);

        /// <summary>
        /// フォルダを削除します。
        /// </summary>
        /// <param name="recursive">中身も削除する場合true</param>
        public abstract void DeleteDirectory(string path, bool recursive);

        /// <summary>
        /// フォルダが存在するか確認します。
        /// </summary>
        public abstract bool DirectoryExists(string path);

        /// <summary>
        /// フォルダ内のフォルダの一覧を取得します。
        /// </summary>
        public abstract string[] GetDirectories(string path);

        /// <summary>
        /// フォルダ内のファイルの一覧を取得します。
        /// </summary>
        public abstract string[] GetFiles(string path);

        /// <summary>
        /// パスを結合します。
        /// </summary>
        public abstract string CombineName(string path1, string path2);

        /// <summary>
        /// フォルダの区切り文字を取得します。
        /// </summary>
        public abstract char DirectorySeparetorChar { get; }

        /// <summary>
        /// パスに使われている区切り文字を取得します。
        /// </summary>
        public abstract string GetSeparator(string path);

        /// <summary>
        /// パスのフォルダ名を取得します。
        /// </summary>
        public abstract string GetDirectoryName(string path);

        /// <summary>
        /// パスの拡張子を取得します。
        /// </summary>
        public abstract string GetExtension(string path);

        /// <summary>
        /// パスのファイル名を取得します。
        /// </summary>
        public abstract string GetFileName(string path);

        /// <summary>
        /// 絶対パスを取得します。
        /// </summary>
        public abstract string GetFullPath(string path);

        /// <summary>
        /// ファイルのサイズを取得します。
        /// </summary>
        public abstract long FileSize(string path);

        /// <summary>
        /// ファイルの情報を取得します。
        /// </summary>
        public abstract FileInfo FileInfo(string path);
    }
}
