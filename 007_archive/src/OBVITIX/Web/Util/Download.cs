/*
 * Sends a stored file to the client through an HttpResponse, either as an attachment with a fixed
 * binary type or inline with a type chosen from the file's extension. Both paths check the name
 * and existence through the FileSystem from FileSystemFactory, read the whole file into memory,
 * write it with a content-length header and end the response. Extension lookups use a table read
 * once per instance from the embedded mime.types resource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Reflection;
using OBVITIX.IO;

namespace OBVITIX.Web.Util {
    public class Download {

        private Dictionary<string, string> mimeTypes;

		public int AsAttachment(
            string sourceFileName,
            string destinationFileName,
            HttpResponse response) {

			// A blank source name or a missing file returns 0 and leaves the response untouched.
			if (sourceFileName.Trim() == "") return 0 ;

			FileSystem fs = FileSystemFactory.GetInstance();
			if (!fs.FileExists(sourceFileName)) return 0;

            byte[] buffer = ReadBinary(sourceFileName,FileMode.Open);

            string filename = "";
            HttpRequest req = HttpContext.Current.Request;
            // Internet Explorer user agents get Shift_JIS header encoding, which applies to the
            // file name in Content-Disposition. The name itself is the same in both branches.
            if (req.UserAgent.Contains("MSIE")) {
                response.HeaderEncoding = Encoding.GetEncoding("Shift_JIS");
                filename = destinationFileName;
            } else {
                filename = destinationFileName;
            }

            response.ContentType = "application/octet-stream";
            response.AppendHeader("Content-Disposition", "attachment;filename=" + filename + "");
            response.AppendHeader("content-length", buffer.Length.ToString());
            response.BinaryWrite(buffer);
            response.End();
            return buffer.Length;

        }

        public int AsContent(
            string sourceFileName,
            string destinationFileName,
            HttpResponse response) {

			if (sourceFileName.Trim() == "") return 0;

			FileSystem fs = FileSystemFactory.GetInstance();
			if (!fs.FileExists(sourceFileName)) return 0;

            byte[] buffer = ReadBinary(sourceFileName, FileMode.Open);

            response.ContentType = getContentType(destinationFileName);
            response.AppendHeader("content-length", buffer.Length.ToString());
            response.BinaryWrite(buffer);
            response.End();
            return buffer.Length;

        }


        private string getContentType(string filename) {
            string def = "application/octet-stream";

            // Only the text after the last dot counts, in lower case. "Report.PDF" looks up "pdf",
            // "a.tar.gz" looks up "gz", and a name with no dot gets application/octet-stream.
            int pos = filename.LastIndexOf(".");

            if (pos < 0)
                return def;

            string ext = filename.Substring(pos + 1);
            ext = ext.ToLower();

            if (mimeTypes == null) loadMimeTypes();
            if (!mimeTypes.ContainsKey(ext))
                return def;


            return mimeTypes[ext];

        }

        private void loadMimeTypes() {

            mimeTypes = new Dictionary<string, string>();
            StreamReader sr = null;
            try {

                Assembly asm = Assembly.GetExecutingAssembly();
                sr = new StreamReader(asm.GetManifestResourceStream("OBVITIX.Web.mime.types"), Encoding.GetEncoding("shift-jis"));
                while (!sr.EndOfStream) {
                    string buff = sr.ReadLine().Trim();
                    if (buff == "")
                        continue;
                    if (buff.StartsWith("#")){
                        continue;
					}
                    // Each line gives a type followed by its extensions, so "text/plain txt text"
                    // maps both txt and text to text/plain. Empty tokens from repeated separators
                    // are skipped, and a later line overrides an earlier one for the same
                    // extension.
                    string[] dat = buff.Split(' ', '\t');
                    if (dat.Length > 1) {
                        for (int i = 1; i < dat.Length; i++) {
                            if (dat[i] == "")
                                continue;
                            mimeTypes[dat[i]] = dat[0];
                        }
                    }

                }

            } catch (Exception) {
                throw;
            } finally {
                if (sr != null)
                    sr.Close();
            }

        }

        #region Methods

        private byte[] ReadBinary(string path, FileMode mode) {

            FileSystem fs = FileSystemFactory.GetInstance();
            return fs.ReadBinary(path, mode);

        }

        #endregion


    }
}
