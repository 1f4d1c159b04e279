/*
 * Hands out a new DefaultFileSystem on each call, so callers never share an instance; the named
 * form accepts only "default".
 */
using System;
using OBVITIX.Util;

namespace OBVITIX.IO
{
    /// <summary>
    /// ファイルシステムファクトリ
    /// </summary>
    public class FileSystemFactory
    {
        #region メソッド

        /// <summary>
        /// ファイルシステムの取得
        /// </summary>
        /// <returns>ファイルシステム</returns>
        public static FileSystem GetInstance()
        {
            return new DefaultFileSystem();
        }

        /// <summary>
        /// ファイルシステムの取得
        /// </summary>
        /// <param name="name">ファイルシステム定義名</param>
        /// <returns>ファイルシステム</returns>
        public static FileSystem GetInstance(String name)
        {
            // Any other name, including null, throws NotImplementedException.
            if (name != "default")
            {
                throw new System.NotImplementedException();
            }
            return new DefaultFileSystem();
        }
        #endregion
    }
}
