/*
 * Builds Logger instances from the "log" configuration section. GetLogger picks the named config,
 * falls back to the "default" entry, and otherwise uses a DefaultLogWriter at ERROR level. The
 * writer class named in a config entry is created by name through ClassLoader and initialised with
 * that entry's parameter string. getCapture wraps such a writer in a LogCapture.
 */
using System;
using System.Configuration;

using OBVITIX.Config;
using OBVITIX.Util;

namespace OBVITIX.Log
{
  /// <summary>
  /// Loggerのインスタンスを作成します
  /// </summary>
  public class LoggerFactory
  {
    /// <summary>
    /// 指定したコンフィグ名、モジュール名を持つロガーのインスタンスを生成します。
    /// </summary>
    /// <param name="configName">コンフィグ名（ログレベル、ログ出力先などの設定を保持したconfigの名称）</param>
    /// <param name="moduleName">モジュール名</param>
    /// <returns>生成したLoggerのインスタンス</returns>
    public static Logger GetLogger(String configName, String moduleName) {
      LogConfigSettingSection section = (LogConfigSettingSection)ConfigurationManager.GetSection("log");
      // An unknown name falls back to "default" here; if that entry is also absent, the else
      // branch below applies.
      LogConfigSettingElement configElement = section.LogConfigs[configName];
      if (configElement == null) {
        configElement = section.LogConfigs["default"];
      }

      Logger result = new Logger();
      result.moduleName = moduleName;
      result.applicationName = AppDomain.CurrentDomain.FriendlyName;
      if (configElement != null) {
        result.writer = CreateLogWriter(configElement);
        // Enum.Parse requires the configured text to match a LogLevel member name exactly, case
        // included, and throws ArgumentException otherwise.
        result.logLevel = (LogLevel)Enum.Parse(typeof(LogLevel),configElement.LogLevel);
      }
      else {
        result.writer = CreateDefaultLogWriter();
        result.logLevel = LogLevel.ERROR;
      }
      return result;
    }

    /// <summary>
    /// Configの要素から、ログの出力先を作成する
    /// </summary>
    /// <param name="configElement"></param>
    /// <returns></returns>
    private static LogWriter CreateLogWriter(LogConfigSettingElement configElement) {
      LogWriter result = (LogWriter)ClassLoader.CreateInstance(configElement.WriterClass, "");
      result.Init(configElement.Paramter);
      return result;
    }

    /// <summary>
    /// デフォルトのLogWriterを作成する
    /// </summary>
    /// <returns></returns>
    private static LogWriter CreateDefaultLogWriter() {
      LogWriter result = new DefaultLogWriter();
      result.Init("");
      return result;
    }

    /// <summary>
    /// 指定したコンフィグ名の出力先を使うログキャプチャを取得する
    /// </summary>
    /// <returns></returns>
    public static LogCapture getCapture(string name) {
        LogConfigSettingSection section = (LogConfigSettingSection)ConfigurationManager.GetSection("log");
        // No fallback here: the name must exist in the section, because CreateLogWriter reads
        // configElement directly.
        LogConfigSettingElement configElement = section.LogConfigs[name];
        LogWriter writer = CreateLogWriter(configElement);
        LogCapture capture = new LogCapture(writer);
        return capture;
    }
  }
}
