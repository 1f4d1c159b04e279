/*
 * Chooses and creates the error message builder for an exception. GetInstance asks GetBuilder for
 * an instance, falls back to DefaultErrorMessageBuilder, and stores the exception (and in the
 * second overload the user) on it. GetBuilder first checks a static cache of type names, then an
 * errorHandler config entry keyed by the exception's full type name, then two naming conventions,
 * and caches whichever type name succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using OBVITIX.Util;
using OBVITIX.Auth;

namespace OBVITIX.ErrorHandler
{
	public class ErrorMessageBuilderFactory
	{

		public static ErrorMessageBuilder GetInstance(Exception ex)
		{
			try {
				ErrorMessageBuilder emb = (ErrorMessageBuilder)GetBuilder(ex);

				if (emb == null) emb = new DefaultErrorMessageBuilder();
				emb.mException = ex;

				return emb;

			} catch (Exception org) {
				// Any exception during lookup or the cast still yields a default builder that
				// carries the original exception.
				return new DefaultErrorMessageBuilder() {mException = ex};
			} finally {
			}
		}
		public static ErrorMessageBuilder GetInstance(Exception ex,IUser user)
		{
			ErrorMessageBuilder emb = GetInstance(ex);
			emb.currentUser = user;
			return emb;
		}

		/// <summary>
		/// Maps an exception's full type name to a builder type name. A new builder instance is
		/// still created on each call, and the default fallback is never cached.
		/// </summary>
		static ConcurrentDictionary<string, string> typeCache = new ConcurrentDictionary<string, string>();
		static object GetBuilder(Exception ex)
		{

            object emb = null;
            string originalName = ex.GetType().FullName;


            if (typeCache.ContainsKey(originalName))
            {
                return ClassLoader.CreateInstance(typeCache[originalName], "");
            }

            string typeName = "";

            //// １回目の処理
            OBVITIX.Config.ConfigFile cf = Config.ConfigFactory.GetConfig();
            OBVITIX.Config.ErrorHandlerConfigSettingSection secErrorHandler = (Config.ErrorHandlerConfigSettingSection)cf.GetSection("errorHandler");
            if (secErrorHandler != null)
            {
                Config.ErrorHandlerConfigSettingElement stElementError = secErrorHandler.ErrorHandlerConfigs[originalName];
                if (stElementError != null)
                {
                    typeName = stElementError.Handler;
                    emb = ClassLoader.CreateInstance(typeName, "");
                    if (emb != null)
                    {
                        typeCache[originalName] = typeName;
                        return emb;
                    }
                }

            }

            //// ２回目の処理
            //// OFWにThrowしたExceptionの名前とErrorMessageBilderが同じ名前になっている場合はそちらを採用
            typeName = originalName + "MessageBuilder,"+ex.GetType().Assembly.GetName();
            // Second try uses the exception's full name plus MessageBuilder, qualified with the
            // exception assembly's display name. For example, Foo.BarException gives
            // Foo.BarExceptionMessageBuilder in that assembly.
            emb = ClassLoader.CreateInstance(typeName, "");
            if (emb != null)
            {
                typeCache[originalName] = typeName;
                return emb;
            }

            //// ３回目の処理
            typeName = "OBVITIX.ErrorHandler." + ex.GetType().Name + "MessageBuilder";
            // Third try uses a builder named after the short exception type name in the
            // OBVITIX.ErrorHandler namespace.
            emb = ClassLoader.CreateInstance(typeName, "");
            if (emb != null)
            {
                typeCache[originalName] = typeName;
                return emb;
            }

            return new DefaultErrorMessageBuilder();

        }
    }
}
