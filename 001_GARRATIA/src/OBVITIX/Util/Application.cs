/*
 * Resolves the data, configuration and application directories on every read. Each property checks
 * the AppDomain data slot of the same name, then the process's appSettings, then a fallback.
 * DataDirectory and ConfigurationDirectory fall back to ApplicationDirectory, which in turn falls
 * back to the folder of the assembly containing this class.
 */
using System.Configuration;
using System.IO;
using System.Reflection;
using System;

namespace OBVITIX.Util
{
    /// <summary>
    /// Applicationクラスです。
    /// 　アプリケーションフォルダのパスの提供を行います。
    /// 　DataDirectory、ConfigurationDirectoryが空の場合、ApplicationDirectoryが返却される。
    /// </summary>
    public class Application
    {
        public static string DataDirectory
        {
            get
            {
                // AppDomain、設定ファイルの順に参照し、
                // どちらにも設定が無い場合はアプリケーションディレクトリを設定する
                System.Collections.Specialized.NameValueCollection setting = 
                    ConfigurationManager.AppSettings;

                // The AppDomain "DataDirectory" slot is also the value ADO.NET substitutes for
                // |DataDirectory| in connection strings, so both read the same setting.
                string dd = (string)AppDomain.CurrentDomain.GetData("DataDirectory");
                // Only null triggers the fallback; an empty string stored in the slot or in
                // appSettings is returned as it is. The cast throws InvalidCastException if the
                // slot holds a non-string.
                if (dd == null)
                {
                    dd = setting["DataDirectory"];
                    if (dd == null)
                    {
                        dd = ApplicationDirectory;
                    }
                }

                return dd;
            }
        }

        public static string ConfigurationDirectory
        {
            get
            {
                // AppDomain、設定ファイルの順に参照し、
                // どちらにも設定が無い場合はアプリケーションディレクトリを設定する
                System.Collections.Specialized.NameValueCollection setting =
                    ConfigurationManager.AppSettings;
                
                string cd = (string)AppDomain.CurrentDomain.GetData("ConfigurationDirectory");
                if (cd == null)
                {
                    cd = setting["ConfigurationDirectory"];
                    
                    if (cd == null)
                    {
                        cd = ApplicationDirectory;
                    }
                }

                return cd;
            }
        }

        public static string ApplicationDirectory
        {
            get
            {
                // AppDomain、設定ファイルの順に参照し、
                // どちらにも設定が無い場合は実行アセンブリのディレクトリを返却
                System.Collections.Specialized.NameValueCollection setting =
                    ConfigurationManager.AppSettings;

                
                string ad = (string)AppDomain.CurrentDomain.GetData("ApplicationDirectory");

                if (ad == null)
                {
                    ad = setting["ApplicationDirectory"];

                    if (ad == null)
                    {
                        // GetExecutingAssembly names the assembly containing this code, not the
                        // entry program, so this is the library's own folder.
                        ad = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                    }
                }
                return ad;
            }
        }
    }
}
