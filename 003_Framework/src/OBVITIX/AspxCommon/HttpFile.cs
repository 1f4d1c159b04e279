/*
 * Saves uploaded files to disk and sends server files to the client, either as an attachment or
 * inline with a MIME type found by file extension. Both directions hold the whole file in one byte
 * array through WriteBinary and ReadBinary. The extension-to-type table is read from "mime.types"
 * in the application root on the first Display call and cached on the instance for later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

namespace OBVITIX.AspxCommon
{
    /// <summary>
    /// サーバ・クライアント間　のファイル送受信サービスクラスです。
    /// <para><br />
    /// ダウンロードの応答、アップロードファイルの保存処理をコードビハインドから行います。
    /// </para>
    /// </summary>
    [Obsolete("OBVITIX.Web.Util.Download または OBVITIX.Web.Util.Uploadを使用してください")]
    public class HttpFile
    {
        /// <summary>
        /// const int READ_BUFFER_SIZE = 1024000
        /// </summary>
        public const int READ_BUFFER_SIZE = 1024000;

        /// <summary>
        /// Maps a lowercase extension without its dot to a MIME type. It is null until
        /// getContentType first needs it.
        /// </summary>
        private Dictionary<string,string> mMimeTypes;

        /// <summary>
        /// ファイルアップロードで送信されたファイルの保存処理をおこないます。
        /// </summary>
        /// <param name="aDestinationFileName">保存ファイル名(ファイルパスを含む)</param>
        /// <param name="aFileUpload">アップロードを行ったコントロールのインスタンス</param>
        /// <returns>保存ファイルのバイト数を返します。</returns>
		public int SaveUploadFile(string aDestinationFileName, FileUpload aFileUpload)
		{
			// Returns 0 without touching the destination when no file was chosen or the file is
			// empty.
			if (aFileUpload.PostedFile.FileName == "")
			{
				return 0;
			}

			if (aFileUpload.PostedFile.ContentLength == 0)
			{
				return 0;
			}
			BinaryReader lBinaryReader = new BinaryReader(aFileUpload.PostedFile.InputStream);
			byte[] lBuffer = lBinaryReader.ReadBytes(aFileUpload.PostedFile.ContentLength);
			lBinaryReader.Close();

			// FileMode.Create overwrites any existing file at the destination.
			return WriteBinary(aDestinationFileName, lBuffer, FileMode.Create);
		}

        /// <summary>
        /// ファイルアップロードで送信されたファイルの保存処理をおこないます。
        /// <para><br /></para>
        /// </summary>
        /// <param name="aDestinationFileDir">保存先(ファイルパス)</param>
        /// <param name="aParamName">アップロードファイルのパラメータ名</param>
        /// <param name="aRequest">HttpRequest</param>
        /// <returns>保存ファイルのバイト数を返します。</returns>
        public int SaveUploadFile(string aDestinationFileDir ,string aParamName,HttpRequest aRequest)
        {
           

                // The Files indexer gives null when the form has no field with this name.
                HttpPostedFile postedFile = aRequest.Files[aParamName];

                if (postedFile == null) return 0;

                if (postedFile.FileName == "")
                {
                    return 0;
                }

                if (postedFile.ContentLength == 0)
                {
                    return 0;
                }

				string lFileName = "";

				// Browsers may send a full client path, so only the text after the last backslash,
				// slash or colon is kept: "C:\docs\a.txt" gives "a.txt". When none of these is
				// found, the index is -1 and the whole name is kept.
				int lNameIndex = postedFile.FileName.LastIndexOfAny(new char[] { '\\', '/', ':' });
			
				lFileName = postedFile.FileName.Substring(lNameIndex + 1);

				// A name that ends in a separator leaves nothing to save under.
				if (lFileName == "")
				{
					return 0;
				}

                BinaryReader lBinaryReader = new BinaryReader(postedFile.InputStream);
                byte[] lBuffer = lBinaryReader.ReadBytes(postedFile.ContentLength);
                lBinaryReader.Close();

                // The file is saved under the client's own name in the given folder, replacing any
                // file with the same name.
                return WriteBinary(Path.Combine(aDestinationFileDir, lFileName), lBuffer, FileMode.Create);
        }
        /// <summary>
        /// ファイルダウンロード処理
        /// </summary>
        /// <param name="aSourceFileName">出力ファイル名(ファイルパスを含む)（指定したファイルを出力します）</param>
        /// <param name="aDestinationFileName">ダウンロード時のファイル名</param>
        /// <param name="aResponse">HttpResponse インスタンス</param>
        /// <returns>ファイルのバイト数を返します。</returns>
        public int Download(string aSourceFileName, string aDestinationFileName, HttpResponse aResponse)
        {
            // A blank or missing source writes nothing to the response and returns 0.
            if (aSourceFileName.Trim() == "")
            {
                return 0;
            }

            if (System.IO.File.Exists(aSourceFileName) == false)
            {
                return 0;
            }
        
            // The size is read before the content, and the return value is this size cast to int.
            long lFileSize = new FileInfo(aSourceFileName).Length;

            byte[] buffer = ReadBinary(aSourceFileName, FileMode.Open);

            string downloadFileName = "";

            HttpRequest request = HttpContext.Current.Request;
            // For user agents containing "MSIE", the header text, including the file name, is
            // encoded as Shift_JIS.
            if (request.UserAgent.Contains("MSIE"))
            {
                aResponse.HeaderEncoding = Encoding.GetEncoding("Shift_JIS");
                downloadFileName = aDestinationFileName;
            }
            else
            {
                downloadFileName = aDestinationFileName;
            }

            aResponse.ContentType = "application/octet-stream";
            // "attachment" makes the browser save the file rather than show it.
            aResponse.AppendHeader("Content-Disposition", "attachment;filename=" + downloadFileName + "");
            aResponse.AppendHeader("content-length", buffer.Length.ToString());
            aResponse.BinaryWrite(buffer);
            // Ends the response, so nothing further is written after the file bytes.
            aResponse.End();

            return (int)lFileSize;
        }

        /// <summary>
        /// Works like Download but sends no Content-Disposition header and sets a type by
        /// extension, so the browser can show the file inline.
        /// </summary>
        public int Display(string aSourceFileName, string aDestinationFileName, HttpResponse aResponse)
        {
            if (aSourceFileName.Trim() == "")
            {
                return 0;
            }

            if (System.IO.File.Exists(aSourceFileName) == false)
            {
                return 0;
            }
        
            long lFileSize = new FileInfo(aSourceFileName).Length;

            byte[] buffer = ReadBinary(aSourceFileName, FileMode.Open);

            string downloadFileName = "";

            HttpRequest request = HttpContext.Current.Request;
            if (request.UserAgent.Contains("MSIE"))
            {
                aResponse.HeaderEncoding = Encoding.GetEncoding("Shift_JIS");
                downloadFileName = aDestinationFileName;
            }
            else
            {
                downloadFileName = aDestinationFileName;
            }

            // The type comes from the extension of aDestinationFileName, not of the source path.
            aResponse.ContentType = getContentType(aDestinationFileName);
            aResponse.AppendHeader("content-length", buffer.Length.ToString());
            aResponse.BinaryWrite(buffer);
            aResponse.End();

            return (int)lFileSize;
        }

        /// <summary>
        /// "Report.PDF" gives "pdf", which is looked up in the table. A name without a dot or with
        /// an unknown extension gives application/octet-stream.
        /// </summary>
        private string getContentType(string filename) {
            string r = "application/octet-stream";

            int p = filename.LastIndexOf(".");
            if (p < 0) return r;

            string ft = filename.Substring(p + 1).ToLower();

            // The table is loaded once per instance and reused by later calls.
            if (mMimeTypes == null) loadMimeTypes(); 
            if (!mMimeTypes.ContainsKey(ft))
            {
                return r;
            }
            else
            {
                return mMimeTypes[ft];
            }

        }

        private void loadMimeTypes()
        {
            mMimeTypes = new Dictionary<string, string>();
            StreamReader reader = null;
            try
            {   
                // If the file cannot be opened, the exception leaves this method. mMimeTypes is
                // then already an empty, non-null dictionary, so later calls do not load it again.
                string currentDir = HttpContext.Current.Server.MapPath("~/");
                reader = new StreamReader(Path.Combine(currentDir, "mime.types"));
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    // "text/html  html htm" splits to ["text/html", "", "html", "htm"]. The first
                    // part is the type, each later non-empty part is an extension, and a later
                    // line overwrites an earlier mapping for the same extension.
                    string[] parts = line.Split(new char[]{' ','\t'});
                    if (parts.Length > 1){
                                	for (int i = 1; i < parts.Length; i++)
                    {
                        if (parts[i] == "") {
							continue;
						}

                        mMimeTypes[parts[i]] = parts[0]; 
                    }
                    }


                }
         

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The reader is closed whether parsing succeeds or fails.
                if (reader != null) reader.Close();
            }
        }

        private int WriteBinary(string path, byte[] buffer, FileMode mode)
        {
            int length = buffer.Length;

            BinaryWriter fout = new BinaryWriter(new FileStream(path, mode, FileAccess.Write));
            fout.Write(buffer);
            fout.Close();
            // The return value is the number of bytes written, taken from the buffer length.
            return length;
        }

        private byte[] ReadBinary(string path, FileMode mode)
        {


            FileInfo fInfo = new FileInfo(path);

            if (fInfo == null) throw new System.IO.FileNotFoundException();
            if (!fInfo.Exists) throw new System.IO.FileNotFoundException();


            BinaryReader fin = new BinaryReader(new FileStream(path, mode, FileAccess.Read));

            long size = fInfo.Length;
            // Reads the whole file into one array sized by FileInfo.Length cast to int.
            byte[] buffer = fin.ReadBytes((int)size);
            fin.Close();
            return buffer;
        }
    }
}
