/*
 * Runs one DefaultFileSystem from FileSystemFactory through a full lifecycle under a random temp
 * folder. It creates nested folders, writes and appends text, writes Shift_JIS and binary files,
 * then copies, moves, lists and deletes them. Each step relies on the files left by the one
 * before, so the order of calls matters.
 */
using System.IO;
using System.Text;
using OBVITIX.IO;
using Xunit;

namespace Tests.Core
{
    public class FileSystemTest
    {
        [Fact]
        public void WritesReadsCopiesMovesAndDeletes()
        {
            FileSystem fs = FileSystemFactory.GetInstance();
            Assert.IsType<DefaultFileSystem>(fs);
            string root = fs.CombineName(Path.GetTempPath(), "fs-" + Path.GetRandomFileName());
            // The trailing names are created as nested levels, and the deepest folder's path is
            // returned.
            string dir = fs.CreateDirectory(root, "a", "b");
            Assert.Equal(fs.CombineName(fs.CombineName(root, "a"), "b"), dir);

            string text = fs.CombineName(dir, "t.txt"), sjis = fs.CombineName(dir, "s.txt"), bin = fs.CombineName(dir, "b.dat");
            fs.WriteText(text, "日本語 abc", FileMode.Create);
            // The first write gives no encoding and the append gives UTF-8; both must agree for
            // the read below to return one string.
            fs.WriteText(text, "追記", FileMode.Append, Encoding.UTF8);
            Assert.Equal("日本語 abc追記", fs.ReadText(text, FileMode.Open));
            // The call returns 3 for three characters, while the file ends up holding six bytes.
            Assert.Equal(3, fs.WriteTextShiftJIS(sjis, "日本語", FileMode.Create));
            Assert.Equal(new byte[] { 0x93, 0xFA, 0x96, 0x7B, 0x8C, 0xEA }, File.ReadAllBytes(sjis));
            Assert.Equal("日本語", fs.ReadTextShiftJIS(sjis, FileMode.Open));
            fs.WriteBinary(bin, new byte[] { 0, 1, 255 }, FileMode.Create);
            Assert.Equal(new byte[] { 0, 1, 255 }, fs.ReadBinary(bin, FileMode.Open));
            Assert.Equal(3, fs.FileSize(bin));

            string copy = fs.CombineName(root, "copy.dat");
            fs.CopyFile(bin, copy);
            // Without the overwrite flag, copying onto an existing file throws IOException.
            Assert.Throws<IOException>(() => fs.CopyFile(text, copy));
            fs.CopyFile(text, copy, true);
            Assert.Equal("日本語 abc追記", fs.ReadText(copy, FileMode.Open, Encoding.UTF8));
            fs.MoveFile(copy, fs.CombineName(root, "moved.txt"));
            Assert.False(fs.FileExists(copy));
            // GetFiles returns full paths of files directly in root, not of those in subfolders.
            Assert.Equal(new[] { fs.CombineName(root, "moved.txt") }, fs.GetFiles(root));
            fs.DeleteFile(fs.CombineName(root, "moved.txt"));
            Assert.Empty(fs.GetFiles(root));

            fs.MoveDirectory(fs.CombineName(root, "a"), fs.CombineName(root, "c"));
            Assert.Equal(new[] { fs.CombineName(root, "c") }, fs.GetDirectories(root));
            // All three files move with the folder.
            Assert.Equal(3, fs.GetFiles(fs.CombineName(fs.CombineName(root, "c"), "b")).Length);
            // The text file's old path was under "a", which the move removed.
            Assert.Throws<FileNotFoundException>(() => fs.ReadText(text, FileMode.Open));
            // A non-empty folder is deleted only when the recursive flag is set.
            Assert.Throws<IOException>(() => fs.DeleteDirectory(root));
            fs.DeleteDirectory(root, true);
            Assert.False(fs.DirectoryExists(root));
        }
    }
}
