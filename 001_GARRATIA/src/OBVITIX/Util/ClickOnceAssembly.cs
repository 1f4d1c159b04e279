/*
 * Resolves a type from a name of the form "Type, Assembly" and creates an instance of it,
 * returning null when the type cannot be found. DownloadGroup fetches a named ClickOnce file group
 * on demand, and only when the application is network deployed. A caller can download the group
 * holding an assembly before asking for a type from it.
 */
using System;
using OBVITIX.Log;
using System.Reflection;
using System.Deployment.Application;

namespace OBVITIX.Util
{
    public class ClickOnceAssembly
    {
        protected static Logger log = LoggerFactory.GetLogger("OBVITIX.debug",
            MethodInfo.GetCurrentMethod().DeclaringType.FullName);


        public static object CreateInstance(string className)
        {
            log.Debug(MethodInfo.GetCurrentMethod().Name, " start");
            Type type = ClickOnceAssembly.GetImplementationType(className);
            if (type == null)
                return null;

            // Uses the public parameterless constructor; a type without one makes Activator throw
            // MissingMethodException.
            object instance = System.Activator.CreateInstance(type);
            log.Debug(MethodInfo.GetCurrentMethod().Name, " end");
            return instance;
        }

        public static void DownloadGroup(string group)
        {
            // An empty group name is ignored. Outside a network deployment nothing is downloaded
            // either.
            if (group == "")
                return;

            if (ApplicationDeployment.IsNetworkDeployed) {
                ApplicationDeployment dep = ApplicationDeployment.CurrentDeployment;

                if (!dep.IsFileGroupDownloaded(group)) {
                    // DownloadFileGroup is synchronous, so this call blocks until the group is
                    // present.
                    dep.DownloadFileGroup(group);
                }
            }
            else {
                // not an on-demand deployment
            }
        }

        private static Type GetImplementationType(string className)
        {
            try
            {
                // Example: "Foo.Bar, FooLib, Version=1" splits into the type "Foo.Bar" and the
                // assembly " FooLib"; later parts are ignored.
                string[] splittedName = className.Split(new char[] { ',' });
                Type type = null;

                // in domain
                try
                {
                    // Without an assembly name, Type.GetType searches only the calling assembly
                    // and mscorlib.
                    type = Type.GetType(splittedName[0]);
                }
                catch (Exception)
                {
                }

                if (type != null)
                {
                    return type;
                }

				try
				{
					// A name with no comma makes splittedName[1] throw; that is caught here, so
					// the result is null.
					type = AppDomain.CurrentDomain.Load(splittedName[1]).GetType(splittedName[0]);
				}
				catch (Exception)
				{
				}

				if (type != null)
				{
					return type;
				}

                return type;
            }
            catch (Exception)
            {
                // Only failures outside the inner try blocks reach here and are rethrown, for
                // example Split on a null className.
                throw;
            }
            finally
            {
            }
        }
    }
}
