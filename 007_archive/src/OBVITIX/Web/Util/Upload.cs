/*
 * Saves an uploaded file to a server path, from either a FileUpload control or a named field of
 * the request. It reads the whole posted body into memory and writes it with FileMode.Create,
 * which replaces any existing file. Each Save returns the number of bytes written, or 0 when
 * nothing usable was posted. GetUploadFileName returns the posted name through the FileSystem's
 * GetFileName.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.IO;
using System.Web.Configuration;
using System.Web.SessionState;
using OBVITIX.IO;

namespace OBVITIX.Web.Util {
    public class Upload {

        #region Members

        public const int READ_BUFFER_SIZE = 1024000;

        #endregion

        #region Constructors
        #endregion

        #region Methods

        public int Save(
            string destinationFileName,
            FileUpload fileUpload
            ) {

            if (fileUpload.PostedFile.FileName == "") {
                return 0;
            } else if (fileUpload.PostedFile.ContentLength == 0) {
                return 0;

            } else {
                int sz = 0;
                BinaryReader reader;
                reader = new BinaryReader(fileUpload.PostedFile.InputStream);

                byte[] buffer = reader.ReadBytes(fileUpload.PostedFile.ContentLength);
                reader.Close();
                sz = WriteBinary(destinationFileName, buffer, FileMode.Create);

                return sz;
            }

        }

        public int Save(
            string destinationFilename,
            string parameterName,
            HttpRequest request
            ) {

            HttpPostedFile posted = request.Files[parameterName];

            if (posted == null) return 0;
            if (posted.FileName == "") return 0;
            if (posted.ContentLength == 0) return 0;

            string filename = "";
            // The posted name is cut after its last backslash only to check that a file name
            // remains. "C:\docs\a.txt" gives "a.txt", a name with no backslash is kept whole, and
            // a name ending in a backslash returns 0. The file is still written to
            // destinationFilename.
            int pos = posted.FileName.LastIndexOf('\\');
            filename = posted.FileName.Substring(pos + 1);

            if (filename == "") return 0;


            int sz = 0;
            BinaryReader reader;
            reader = new BinaryReader(posted.InputStream);
            byte[] buffer = reader.ReadBytes(posted.ContentLength);
            reader.Close();

            sz = WriteBinary(destinationFilename, buffer, FileMode.Create);

            return sz;

        }


        private int WriteBinary(string path, byte[] buffer, FileMode mode) {

            int sz = buffer.Length;
            // FileMode.Create creates the target or truncates it. The returned size is the buffer
            // length, not a count read back from disk.
            BinaryWriter writer = new BinaryWriter(new FileStream(path, mode, FileAccess.Write));
            writer.Write(buffer);
            writer.Close();

            return sz;
        }



        public String GetUploadFileName(
            FileUpload fileUpload
            ) {

           FileSystem fs = FileSystemFactory.GetInstance() ;
            return fs.GetFileName(fileUpload.FileName);
        }

        public string GetUploadFileName(
            HttpRequest request ,
            string parameterName
            ) {

            HttpPostedFile posted = request.Files[parameterName];

            // Returns null, not an empty string, when the field is missing or has no file name.
            if (posted == null) return null ;
            if (posted.FileName == "") return null;

            FileSystem fs = FileSystemFactory.GetInstance();
            return fs.GetFileName(posted.FileName);


        }

        #endregion
    }
}
