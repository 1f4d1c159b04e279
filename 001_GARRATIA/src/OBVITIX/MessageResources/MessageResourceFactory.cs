/*
 * Hands out MessageResource objects, each wrapping a ResourceManager, for a key joined from the
 * given parts. They are cached in a static dictionary, so repeated requests share one instance. On
 * the first cache miss, the resource assembly is loaded by the name in the
 * MessageResourceAssemblyName app setting, or "Message.Resources" when that setting is empty.
 * Every ResourceManager is built against that single assembly.
 */
namespace OBVITIX.MessageResources {
    using System;
    using System.Collections.Generic;
    using System.Text;
	using OBVITIX.Util;
	using System.Resources;
	using System.Reflection;
	using OBVITIX.Config;

	/// <summary>
	/// メッセージリソースを取得するクラスです。
	/// </summary>
	/// <remarks>
	///  メッセージリソースアセンブリの名前は
	///  app.configで設定されているMessageResourceAssemblyNameです。
	/// </remarks>
	public class MessageResourceFactory {

		#region フィールド
		private const string DEFAULT_ASSEMBLY_NAME = "Message.Resources";

		private static Assembly messageResourceAssembly;

		private static Dictionary<string, MessageResource> messageResourceCache;
		#endregion

		#region 静的コンストラクタ
		static MessageResourceFactory() {
			messageResourceCache = new Dictionary<string, MessageResource>();
		}

		#endregion

		#region メソッド
		public static MessageResource GetInstance(params string[] keys) {
			string directoryKey = BuildDirectoryKey(keys);

			// すでにキャッシュにあったらそれを使う
			if (messageResourceCache.ContainsKey(directoryKey)) {
				return messageResourceCache[directoryKey];
			}

			// アセンブリがロードされていなければロードする
			if (messageResourceAssembly == null) LoadMessageResourceAssembly();

			// リソースファイルからマネージャーを作り、キャッシュに登録してリターン
			MessageResource msg = new MessageResource(GetResourceManager(directoryKey));
			messageResourceCache[directoryKey] = msg;
			return msg;
		}

		private static void LoadMessageResourceAssembly() {
			ConfigFile cfg = ConfigFactory.GetConfig();

			string assemblyName = cfg.GetAppSettingString("MessageResourceAssemblyName", "");
			// A missing setting reads as "" through the default argument, so a missing setting and
			// an empty one both fall back to the default name.
			if (assemblyName == "") assemblyName = DEFAULT_ASSEMBLY_NAME;

			messageResourceAssembly = Assembly.Load(assemblyName);
		}

		private static ResourceManager GetResourceManager(string key) {
			// The key is used as the base name as is, with no namespace prefix added.
			return new ResourceManager(key, messageResourceAssembly);
		}

		private static string BuildDirectoryKey(string[] keys) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < keys.Length; i++) {
				if (i > 0) sb.Append(".");
				// Parts are lowercased and joined with dots, so ("Errors", "Login") and ("errors",
				// "LOGIN") both become "errors.login" and share one cache entry.
				sb.Append(keys[i].ToLower());
			}
			return sb.ToString();
		}
		#endregion
	}
}
