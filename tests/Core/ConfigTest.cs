/*
 * Checks config loading and small utilities. Covered are the application config and its common
 * config, module config files found by name and cached, fallback to the common config, and a
 * config folder beside the application directory. Also covered are the INI and key=value readers,
 * command-line parsing in a separately compiled program, and the application directories. The Cfg
 * collection keeps these tests from running in parallel with others in that collection.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp;
using OBVITIX.Config;
using OBVITIX.IO;
using OBVITIX.Util;
using Xunit;

namespace Tests.Core
{
    // C1: App.config (appSettings cfg.*, common.config), ext.config -> common.config, settings.ini
    [Collection("Cfg")]
    public class ConfigTest
    {
        [Fact]
        public void AppConfigAndModuleConfig()
        {
            ConfigFile app = ConfigFactory.GetConfig();
            Assert.IsType<DefaultConfig>(app);
            Assert.Equal("Orders", app.GetAppSettingString("cfg.title"));
            Assert.Equal(3, app.GetAppSettingInt("cfg.retry", 0));
            // A missing key reads as an empty string, or as the given default when read as an int.
            Assert.Equal("", app.GetAppSettingString("cfg.missing"));
            Assert.Equal(7, app.GetAppSettingInt("cfg.missing", 7));
            Assert.NotNull(app.GetSection("authenticate"));
            Assert.Equal("operations", app.GetCommonConfig().AppSettings.Settings["Owner"].Value);

            ConfigFile ext = ConfigFactory.GetConfig("ext.config");
            Assert.IsType<ExtConfig>(ext);
            // Asking for the same file again returns the same object, so module configs are cached
            // by name.
            Assert.Same(ext, ConfigFactory.GetConfig("ext.config"));
            Assert.Equal("orders module", ext.GetAppSettingString("Title"));
            Assert.Equal(3, ext.GetAppSettingInt("Retry", 0));
            Assert.Equal("DEBUG", ((LogConfigSettingSection)ext.GetSection("log")).LogConfigs["orders"].LogLevel);
        }

        [Fact]
        public void ModuleConfigFallsBackToCommonConfig()
        {
            ConfigFile ext = ConfigFactory.GetConfig("ext.config");
            // Owner, set in common.config, is found through ext.config.
            Assert.Equal("operations", ext.GetAppSettingString("Owner"));
            Assert.Equal(30, ext.GetAppSettingInt("Timeout", 5));
            // A key found in neither file gives the default that was passed in.
            Assert.Equal("none", ext.GetAppSettingString("Missing", "none"));
            Assert.Equal(5, ext.GetAppSettingInt("Missing", 5));
            // An unknown section gives null.
            Assert.Null(ext.GetSection("nosuch"));
            Assert.Equal("Server=127.0.0.1;Database=orders", ext.GetConnectionString("orders"));
            // Connection strings are found in either file.
            Assert.Equal("Server=127.0.0.1;Database=common", ext.GetConnectionString("common"));
        }

        [Fact]
        public void ClassLoaderLooksInTheAssemblyAtThePathGiven()
        {
            string path = typeof(ConfigTest).Assembly.Location;
            Assert.IsType<ConfigTest>(ClassLoader.CreateInstance("Tests.Core.ConfigTest", path));
            // An unknown class name gives null.
            Assert.Null(ClassLoader.CreateInstance("Tests.Core.NoSuchClass", path));
        }

        [Fact]
        public void ModuleConfigInTheConfigFolderBesideTheAppDirectory()
        {
            // <app dir>/../config, the third place GetConfig(name) looks in
            string dir = Path.Combine(Path.GetDirectoryName(typeof(ConfigFactory).Assembly.Location), "..", "config");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "up.config"), "<configuration><appSettings><add key=\"Title\" value=\"up one\" /></appSettings></configuration>");
            try
            {
                Assert.Equal("up one", ConfigFactory.GetConfig("up.config").GetAppSettingString("Title"));
            }
            finally
            {
                // The file is removed even when the check fails, so later lookups of up.config do
                // not find it.
                File.Delete(Path.Combine(dir, "up.config"));
            }
        }

        [Fact]
        public void PrivateProfileReadsIniFile()
        {
            PrivateProfile ini = new PrivateProfile("settings.ini");
            // Section and key names match without regard to case.
            Assert.Equal("127.0.0.1", ini.GetKeyValue("database", "SERVER"));
            Assert.Equal("orders db", ini.GetString("Database", "Name", "x"));
            // Non-ASCII values are read intact.
            Assert.Equal("日次処理", ini.GetString("Batch", "Label", ""));
            Assert.Equal("none", ini.GetString("Batch", "Server", "none"));
            Assert.Equal(30, ini.GetInt("Database", "Timeout", 5));
            Assert.Equal(16, ini.GetInt("Batch", "Retry", 0));
            Assert.Equal(7, ini.GetInt("Batch", "Missing", 7));
            // An empty section name finds nothing and gives an empty string.
            Assert.Equal("", ini.GetKeyValue("", "Server"));
            // A missing file gives the default.
            Assert.Equal("d", new PrivateProfile("nosuch.ini").GetString("Database", "Server", "d"));
        }

        [Fact]
        public void KeyValueFileReaderSkipsBlankAndCommentLines()
        {
            // Lines starting with ; and blank lines are skipped, and spaces around the separator
            // are trimmed. Only the first = splits the line, so the URL keeps its a=b.
            KeyValueFileReader r = new KeyValueFileReader(new StringReader("; header\nhost = 127.0.0.1\n\nurl=http://h/?a=b\n; end\n"));
            Assert.True(r.Next());
            Assert.Equal("host", r.GetKey());
            Assert.Equal("127.0.0.1", r.GetValue());
            Assert.True(r.Next());
            Assert.Equal("url", r.GetKey());
            Assert.Equal("http://h/?a=b", r.GetValue());
            Assert.False(r.Next());
            // This constructor reads the given text, with ':' as the separator.
            r = new KeyValueFileReader("a: 1", ":");
            Assert.True(r.Next());
            Assert.Equal("1", r.GetValue());
        }

        [Fact]
        public void CommandLineArgsOfAProgram()
        {
            // a small program using CommandLineArgs, run with arguments
            string exe = Path.GetFullPath("cfg-args.exe");
            CompilerParameters p = new CompilerParameters(new[] { typeof(CommandLineArgs).Assembly.Location }, exe) { GenerateExecutable = true };
            // Parse takes no arguments, so the program reads its own command line; each result is
            // printed with | between them.
            CompilerResults r = new CSharpCodeProvider().CompileAssemblyFromSource(p,
                "class P { static void Main() { OBVITIX.Util.CommandLineArgs a = new OBVITIX.Util.CommandLineArgs(); a.Parse();" +
                " System.Console.Write(a.GetNamed(\"/out\") + \"|\" + string.Join(\",\", a.GetNamedList(\"/in\")) + \"|\" + a.GetUnnamedCount()" +
                " + \"|\" + a.GetUnnamed(0) + \"|\" + a.GetUnnamed(5) + \"|\" + a.ExistsName(\"/v\") + a.ExistsName(\"/q\")); } }");
            Assert.Empty(r.Errors);
            // Runs under mono with two /in values, one unnamed word, /out and a bare /v switch.
            ProcessStartInfo si = new ProcessStartInfo("mono", "\"" + exe + "\" /in:a.txt report /in:b.txt /out:c.txt /v") { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process proc = Process.Start(si))
            {
                // The /in values come back in order, and report is the only unnamed argument. An
                // index past the end prints as empty, and /q is absent.
                Assert.Equal("c.txt|a.txt,b.txt|1|report||TrueFalse", proc.StandardOutput.ReadToEnd());
            }
        }

        [Fact]
        public void ApplicationDirectories()
        {
            string dir = Path.GetDirectoryName(typeof(ConfigFactory).Assembly.Location);
            // The application directory is the folder of the assembly, and the configuration
            // directory defaults to it.
            Assert.Equal(dir, Application.ApplicationDirectory);
            Assert.Equal("data", Application.DataDirectory);
            Assert.Equal(dir, Application.ConfigurationDirectory);
            // Domain data named ConfigurationDirectory overrides that default.
            AppDomain.CurrentDomain.SetData("ConfigurationDirectory", "/srv/conf");
            try
            {
                Assert.Equal("/srv/conf", Application.ConfigurationDirectory);
            }
            finally
            {
                // Clearing it in finally restores the default for later tests.
                AppDomain.CurrentDomain.SetData("ConfigurationDirectory", null);
            }
        }
    }
}
