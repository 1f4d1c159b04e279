/*
 * Picks the error handler for an exception by the exception's runtime type and returns it with the
 * exception attached. Lookup tries these sources in order: a per-type cache, the errorHandler
 * config section, a handler named after the exception in the exception's own assembly, then one in
 * OBVITIX.ErrorHandler. If none of them gives an instance, it falls back to DefaultErrorHandler.
 * Any type name that yields an instance is cached under the exception's full type name, and the
 * cache is static and shared across threads.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using OBVITIX.Config;
using OBVITIX.Util;
using OBVITIX.Auth;

namespace OBVITIX.ErrorHandler
{
	/// <summary>例外ハンドラークラスを生成するためのクラスです。</summary>
	/// <remarks>
	/// このクラスではユーザの独自拡張されたハンドラを生成できます。
	/// 通常は拡張された場合はOFW.ErrorHandlerNamespaceで見つける
	/// ようにしていますが、xmlの定義で変更することもできます。
	/// </remarks>
    [Obsolete]
    public class ErrorHandlerFactory
    {
        /// <summary>
        /// Maps an exception's full type name to the handler type name that produced an instance
        /// for it, so later lookups skip the config and convention searches.
        /// </summary>
        private static ConcurrentDictionary<string, string> typeCache = new ConcurrentDictionary<string, string>();

        /// <summary>ErrorHandlerクラスのインスタンスを生成して返します。</summary>
        /// <param name="ex">発生した例外オブジェクト。</param>
        /// <returns>生成したErrorHandlerオブジェクト。</returns>
		public static ErrorHandler GetInstance(System.Exception ex)
        {
			try
			{
				// The cast throws if the created object is not an ErrorHandler; the catch below
				// then hands back the default handler instead.
				ErrorHandler ins = (ErrorHandler)GetHandler(ex);
				if (ins == null)
				{
					// どこにもインスタンスを見つけられなかったらデフォルト実装
					ins = new DefaultErrorHandler();
				}
                ins.mException = ex;
				return ins;
			}
			catch (System.Exception e)
			{
				// A failure anywhere in the lookup still returns a usable handler that carries the
				// original exception.
				return new DefaultErrorHandler() { mException = ex };
			}
			finally
			{

			}
        }
 
		/// <summary>ErrorHandlerクラスのインスタンスを生成して返します。</summary>
		/// <param name="ex">発生した例外オブジェクト。</param>
		/// <returns>生成したErrorHandlerオブジェクト。</returns>
		public static ErrorHandler GetInstance(System.Exception ex, OBVITIX.Auth.IUser user)
		{
		 	var handler = GetInstance(ex);
			handler.currentUser = user;
			return handler;
		}

        private static object GetHandler(System.Exception ex)
        {
			object ins = null;

			var className = ex.GetType().FullName;
            if (typeCache.ContainsKey(className))
            {
				// A cached name is created again on every call; a null result here is replaced by
				// the default handler in GetInstance.
				return ClassLoader.CreateInstance(typeCache[className], "");
            }

            var typeName = "";
            var config = ConfigFactory.GetConfig();
            var sec = ( ErrorHandlerConfigSettingSection ) config.GetSection( "errorHandler" );
            if( sec != null )
            {
                var errorHandlerConfigElement = ( ErrorHandlerConfigSettingElement ) sec.ErrorHandlerConfigs[ className ];
                if( errorHandlerConfigElement != null )
                {
                    typeName = errorHandlerConfigElement.Handler;
                    ins = ClassLoader.CreateInstance( typeName, "" );
                    if( ins != null )
                    {
                        typeCache[className] = typeName;
						return ins;
                    }
                }
            }
			//nameのスタイルで探る
            typeName = className  + "Handler," + ex.GetType().Assembly.GetName();
			ins = ClassLoader.CreateInstance(typeName, "");
			if (ins != null)
            {
                typeCache[className] = typeName;
                return ins;
            }  
			//prefix + classnameのパターンで探る
                    typeName = "OBVITIX.ErrorHandler." + ex.GetType().Name + "Handler";
			ins = ClassLoader.CreateInstance(typeName, "");
			if (ins != null)
            {
                typeCache[className] = typeName;
				return ins;
            }
			//それでもはじめ系ならデフォルト。
			return new DefaultErrorHandler();
      }
    }
 
}
