/*
 * Reads values from an INI-style file through the Win32 GetPrivateProfileString and
 * GetPrivateProfileInt functions, using the path held in FilePath. GetKeyValue checks for an empty
 * path, section or key before calling Win32, while GetString and GetInt pass their arguments
 * straight through with a default from the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace OBVITIX.Config
{
    /// <summary>
    /// 設定ファイル利用クラス
    /// </summary>
    public class PrivateProfile
    {
        private String _FilePath;

        /// <summary>
        /// ファイルパス
        /// </summary>
        public String FilePath
        {
            set { _FilePath = value; }
            get { return _FilePath; }
        }

        /// <summary>
        /// Win32 writes at most nSize characters, including the terminating null, into the
        /// StringBuilder, so longer values come back truncated.
        /// </summary>
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileString")]
        public static extern uint GetPrivateProfileString(
                                        String lpszSection,
                                        String lpszKey,
                                        String lpDefault,
                                        StringBuilder lpReturnedString,
                                        uint nSize,
                                        String lpFileName);

        /// <summary>
        /// Returns the given default when the key is missing; GetInt casts the unsigned result to
        /// int.
        /// </summary>
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileInt")]
        public static extern uint GetPrivateProfileInt(
                                        String lpszSection,
                                        String lpszKey,
                                        Int32 dwDefault,
                                        String lpFileName);

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// inifile引数なしのコンストラクタ
        /// </summary>
        public PrivateProfile()
        {
            // An empty path makes GetKeyValue return "" without touching any file.
            this.FilePath = "";
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">設定ファイルのパス</param>
        public PrivateProfile(String filePath)
        {
            // A path that is not absolute is looked up by Win32 in the Windows directory, not the
            // current directory.
            this.FilePath = filePath;
        }
        #endregion

        #region メソッド

        /// <summary>
        /// キーよりデータを文字列型で返す
        /// </summary>
        /// <param name="aSection">セクション名</param>
        /// <param name="aKey">キー名</param>
        /// <returns>データ</returns>
		public String GetKeyValue(String aSection, String aKey)
		{
			// Each guard returns "" instead of calling Win32; given a null section or key, the
			// Win32 call would return a list of names rather than one value.
			if( this.FilePath == "" )
			{
				return "";
			}
			if( aSection == null )
			{
				return "";
			}
			if( aSection == "" )
			{
				return "";
			}
			if( aKey == null )
			{
                return "";
			}
			if( aKey == "" )
			{
                return "";
			}
			// Capacity is passed as nSize, so Win32 never writes past the 1024-character buffer.
			StringBuilder sb = new StringBuilder(1024);
			GetPrivateProfileString( aSection, aKey, "", sb, (uint)(sb.Capacity), this.FilePath );
			return sb.ToString();
		}

        /// <summary>
        /// キーよりデータを文字列型で返す
        /// </summary>
        /// <param name="aSection">セクション名</param>
        /// <param name="aKey">キー名</param>
        /// <param name="aDefaultValue">指定したセクション中に指定したキーがなかった場合にここで指定した値が返る</param>
        /// <returns>データ</returns>
        public String GetString(String aSection, String aKey, String aDefaultValue)
        {
            StringBuilder sb = new StringBuilder(1024);
            // No guards here: a null section or key reaches Win32 unchanged, and a missing key
            // returns aDefaultValue.
            GetPrivateProfileString(aSection, aKey, aDefaultValue, sb, (uint)(sb.Capacity), this.FilePath);
            return sb.ToString();
        }


        /// <summary>
        /// キーよりデータを数値型で返す
        /// </summary>
        /// <param name="aSection">セクション名</param>
        /// <param name="aKey">キー名</param>
        /// <param name="aDefaultValue">指定したセクション中に指定したキーがなかった場合にここで指定した値が返る</param>
        public int GetInt(String aSection, String aKey, int aDefaultValue)
        {
            return (int)GetPrivateProfileInt(aSection, aKey, aDefaultValue, this.FilePath);
        }

        #endregion

    }

}
