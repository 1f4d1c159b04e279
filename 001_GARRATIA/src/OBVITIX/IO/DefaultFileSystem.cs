/*
 * Implements FileSystem directly on System.IO's File, Directory, FileStream and Path. Each
 * override is a thin call into the framework, and framework exceptions pass through unchanged. The
 * write methods open a FileStream with the caller's FileMode and write access, write the whole
 * buffer, close the writer and return the length of the input. The read methods first require the
 * file to exist and then read it in one pass. The Shift_JIS variants only choose the encoding and
 * delegate to the overloads that take one. CreateDirectory builds a nested path one segment at a
 * time through CombineName, and GetSeparator infers a separator from the text of a path rather
 * than from the platform.
 */
using System;
using System.IO;
using System.Text;

namespace OBVITIX.IO
{
    /// <summary>
    /// IOモジュールのシステムプロバイダです。
    /// </summary>
    /// <remarks version="1.1.1">フォルダが存在しない場合に作成する機能を追加した。</remarks>
    public class DefaultFileSystem : FileSystem
    {
        public DefaultFileSystem()
        {
        }

        /// <summary>
        /// <see cref="FileSystem.WriteBinary"/>メソッドの解説を参照してください。
        /// </summary>
        public override int WriteBinary(string path, byte[] buffer, System.IO.FileMode mode)
        {
            // The mode decides where the bytes go: Create truncates an existing file, while Append
            // writes after its current end.
            int len = buffer.Length;

            BinaryWriter writer
                = new BinaryWriter(new FileStream(path, mode, FileAccess.Write));

            writer.Write(buffer);

            // Closing the writer flushes its buffer and closes the FileStream beneath it.
            writer.Close();

            return len;
        }

        /// <summary>
        /// <see cref="FileSystem.WriteText"/>メソッドの解説を参照してください。
        /// </summary>
        public override int WriteText(string path, string buffer, System.IO.FileMode mode)
        {
            // The count returned is buffer.Length in UTF-16 chars, not the number of bytes
            // written. StreamWriter without an encoding writes UTF-8 without a byte order mark, so
            // "あいう" returns 3 while 9 bytes are written.
            int len = buffer.Length;

            StreamWriter writer
                = new StreamWriter(new FileStream(path, mode, FileAccess.Write));

            writer.Write(buffer);

            writer.Close();

            return len;
        }

        /// <summary>
        /// <see cref="FileSystem.WriteText"/>メソッドの解説を参照してください。
        /// </summary>
        public override int WriteText(string path, string buffer, System.IO.FileMode mode, System.Text.Encoding encoding)
        {
            // The count does not depend on the encoding: with Shift_JIS, "あいう" still returns 3
            // while 6 bytes are written.
            int len = buffer.Length;

            StreamWriter writer
                = new StreamWriter(
                    new FileStream(path, mode, FileAccess.Write),
                    encoding
                );

            writer.Write(buffer);

            writer.Close();

            return len;
        }

        /// <summary>
        /// <see cref="FileSystem.WriteTextShiftJIS"/>メソッドの解説を参照してください。
        /// </summary>
        public override int WriteTextShiftJIS(string path, string buffer, System.IO.FileMode mode)
        {
            // Encoding.GetEncoding throws ArgumentException when the runtime has no encoding
            // registered under this name.
            Encoding encoding = Encoding.GetEncoding("Shift_JIS");
            return WriteText(path, buffer, mode, encoding);
        }

        /// <summary>
        /// <see cref="FileSystem.ReadText"/>メソッドの解説を参照してください。
        /// </summary>
        public override string ReadText(string path, System.IO.FileMode mode)
        {
            FileInfo file = new FileInfo(path);

            if (file == null)
                throw new FileNotFoundException();

            // A missing file is reported as a FileNotFoundException carrying no message or file
            // name, before any stream is opened.
            if (!file.Exists)
                throw new FileNotFoundException();

            // Without an encoding, StreamReader reads UTF-8, but switches to the encoding
            // indicated by a byte order mark if the file starts with one.
            StreamReader reader
                = new StreamReader(new FileStream(path, mode, FileAccess.Read));

            string ret = reader.ReadToEnd();

            reader.Close();

            return ret;
        }

        /// <summary>
        /// <see cref="FileSystem.ReadText"/>メソッドの解説を参照してください。
        /// </summary>
        public override string ReadText(string path, System.IO.FileMode mode, System.Text.Encoding encoding)
        {
            FileInfo file = new FileInfo(path);

            if (file == null)
                throw new FileNotFoundException();

            if (!file.Exists)
                throw new FileNotFoundException();

            // The given encoding is used unless a byte order mark at the start of the file
            // indicates another.
            StreamReader reader
                = new StreamReader(new FileStream(path, mode, FileAccess.Read), encoding);

            string ret = reader.ReadToEnd();

            reader.Close();

            return ret;
        }

        /// <summary>
        /// <see cref="FileSystem.ReadTextShiftJIS"/>メソッドの解説を参照してください。
        /// </summary>
        public override string ReadTextShiftJIS(string path, System.IO.FileMode mode)
        {
            Encoding encoding = Encoding.GetEncoding("Shift_JIS");
            // Delegating keeps the existence check and byte order mark handling of the encoding
            // overload.
            return ReadText(path, mode, encoding);
        }

        /// <summary>
        /// <see cref="FileSystem.ReadBinary"/>メソッドの解説を参照してください。
        /// </summary>
        public override byte[] ReadBinary(string path, System.IO.FileMode mode)
        {
            FileInfo file = new FileInfo(path);

            if (file == null)
                throw new FileNotFoundException();

            if (!file.Exists)
                throw new FileNotFoundException();

            BinaryReader reader
                = new BinaryReader(new FileStream(path, mode, FileAccess.Read));

            // The length comes from the FileInfo state captured by the Exists check. It is cast to
            // int because ReadBytes takes an int count, and ReadBytes returns a shorter array if
            // the stream ends first.
            long len = file.Length;

            byte[] ret = reader.ReadBytes((int)len);

            reader.Close();

            return ret;
        }

        /// <summary>
        /// <see cref="FileSystem.SetAttribute"/>メソッドの解説を参照してください。
        /// </summary>
        public override void SetAttribute(string path, int attr)
        {
            // The int is read as FileAttributes flags; for example, 3 is ReadOnly (1) combined
            // with Hidden (2).
            FileAttributes attribute = (FileAttributes)attr;
            System.IO.File.SetAttributes(path, attribute);
        }

        /// <summary>
        /// <see cref="FileSystem.GetAttribute"/>メソッドの解説を参照してください。
        /// </summary>
        public override int GetAttribute(string path)
        {
            // Returns the flags as an int, so a read-only file with the archive bit set gives 1 |
            // 32 = 33.
            return (int)System.IO.File.GetAttributes(path);
        }

        /// <summary>
        /// <see cref="FileSystem.CopyFile"/>メソッドの解説を参照してください。
        /// </summary>
        public override void CopyFile(string src, string dst)
        {
            // This overload throws IOException when dst already exists; the next overload replaces
            // dst when overwrite is true.
            File.Copy(src, dst);
        }

        /// <summary>
        /// <see cref="FileSystem.CopyFile"/>メソッドの解説を参照してください。
        /// </summary>
        public override void CopyFile(string src, string dst, bool overwrite)
        {
            File.Copy(src, dst, overwrite);
        }

        /// <summary>
        /// <see cref="FileSystem.DeleteFile"/>メソッドの解説を参照してください。
        /// </summary>
        public override void DeleteFile(string path)
        {
            // File.Delete does not throw when the file itself does not exist.
            File.Delete(path);
        }

        /// <summary>
        /// <see cref="FileSystem.FileExists"/>メソッドの解説を参照してください。
        /// </summary>
        public override bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// <see cref="FileSystem.MoveFile"/>メソッドの解説を参照してください。
        /// </summary>
        public override void MoveFile(string src, string dst)
        {
            // File.Move throws IOException when dst already exists.
            File.Move(src, dst);
        }

        /// <summary>
        /// <see cref="FileSystem.CreateDirectory"/>メソッドの解説を参照してください。
        /// </summary>
        public override string CreateDirectory(string path, params string[] spec)
        {
            // Directory.CreateDirectory also creates any missing parent directories of path.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            // Passing null explicitly for spec returns path. With no extra arguments, spec is an
            // empty array, the loop does not run, and the result is the same.
            if (spec == null) return path;

            string ret = path;

            for (int i = 0; i < spec.Length; i++)
            {
                // Each segment is appended to the path built so far and created if missing. For
                // example, CreateDirectory("out", "a", "b") creates out, out\a and out\a\b on
                // Windows and returns "out\a\b". A rooted segment makes Path.Combine drop the path
                // built so far.
                ret = this.CombineName(ret, spec[i]);

                if (!Directory.Exists(ret))
                    Directory.CreateDirectory(ret);
            }

            return ret;
        }

        /// <summary>
        /// <see cref="FileSystem.MoveDirectory"/>メソッドの解説を参照してください。
        /// </summary>
        public override void MoveDirectory(string src, string dst)
        {
            Directory.Move(src, dst);
        }

        /// <summary>
        /// <see cref="FileSystem.DeleteDirectory"/>メソッドの解説を参照してください。
        /// </summary>
        public override void DeleteDirectory(string path)
        {
            // This overload throws IOException when the directory is not empty; the overload below
            // with recursive set to true deletes the contents as well.
            Directory.Delete(path);
        }

        /// <summary>
        /// <see cref="FileSystem.DeleteDirectory"/>メソッドの解説を参照してください。
        /// </summary>
        public override void DeleteDirectory(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }

        /// <summary>
        /// <see cref="FileSystem.DirectoryExists"/>メソッドの解説を参照してください。
        /// </summary>
        public override bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// <see cref="FileSystem.GetDirectories"/>メソッドの解説を参照してください。
        /// </summary>
        public override string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }

        /// <summary>
        /// <see cref="FileSystem.GetFiles"/>メソッドの解説を参照してください。
        /// </summary>
        public override string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        /// <summary>
        /// <see cref="FileSystem.CombineName"/>メソッドの解説を参照してください。
        /// </summary>
        public override string CombineName(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        /// <summary>
        /// <see cref="FileSystem.DirectorySeparetorChar"/>プロパティの解説を参照してください。
        /// </summary>
        public override char DirectorySeparetorChar
        {
            get
            {
                // '\\' on Windows and '/' on Unix-like systems.
                return Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// <see cref="FileSystem.GetSeparator"/>メソッドの解説を参照してください。
        /// </summary>
        public override string GetSeparator(string path)
        {
            // Only the path text is examined, and a backslash anywhere takes priority: "a\\b/c"
            // gives "\\", "a/b" gives "/", and a path with neither, such as "file.txt", falls back
            // to "\\".
            if (path.IndexOf("\\") >= 0)
                return "\\";
            else if (path.IndexOf("/") >= 0)
                return "/";
            else
                return "\\";
        }

        /// <summary>
        /// <see cref="FileSystem.GetDirectoryName"/>メソッドの解説を参照してください。
        /// </summary>
        public override string GetDirectoryName(string path)
        {
            // Returns null when the path is a root such as "C:\\" or is null.
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// <see cref="FileSystem.GetExtension"/>メソッドの解説を参照してください。
        /// </summary>
        public override string GetExtension(string path)
        {
            // The result includes the leading dot, as in ".txt", and is empty when the name has no
            // extension.
            return Path.GetExtension(path);
        }

        /// <summary>
        /// <see cref="FileSystem.GetFileName"/>メソッドの解説を参照してください。
        /// </summary>
        public override string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// <see cref="FileSystem.GetFullPath"/>メソッドの解説を参照してください。
        /// </summary>
        public override string GetFullPath(string path)
        {
            // A relative path is resolved against the current directory of the process.
            return Path.GetFullPath(path);
        }

        /// <summary>
        /// <see cref="FileSystem.FileSize"/>メソッドの解説を参照してください。
        /// </summary>
        public override long FileSize(string path)
        {
            // FileInfo.Length throws FileNotFoundException when no file exists at the path,
            // including when the path names a directory.
            return new FileInfo(path).Length;
        }

        /// <summary>
        /// <see cref="FileSystem.FileInfo"/>メソッドの解説を参照してください。
        /// </summary>
        public override FileInfo FileInfo(string path)
        {
            return new FileInfo(path);
        }
    }
}
