/*
 * Resolves a class name, bare or "type,assembly", to a Type and builds an instance through its
 * parameterless constructor. Resolved types go in a static concurrent dictionary keyed by the
 * exact name string and shared by all callers. Lookup tries Type.GetType, then the executing
 * assembly for bare names or the named assembly loaded by name, then Assembly.LoadFrom on path.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using OBVITIX.Log;
using System.Reflection;

namespace OBVITIX.Util
{
    public class ClassLoader
    {
        protected static Logger log = LoggerFactory.GetLogger("OBVITIX.debug", MethodBase.GetCurrentMethod().DeclaringType.FullName);

        private static ConcurrentDictionary<string, Type> typeCache = new ConcurrentDictionary<string, Type>();

        public static Object CreateInstance(string className, string path)
        {
            // log's initializer above loads its writers through here before typeCache is set
            if (typeCache == null) typeCache = new ConcurrentDictionary<string, Type>();
            // A hit skips resolution; keys are raw strings, so "A.B" and "A.B,Lib" are cached
            // separately.
            if (typeCache.ContainsKey(className))
            {
                return Activator.CreateInstance(typeCache[className]);
            }
            Type t = GetImplementationType(className, path);
            // Names that fail to resolve return null and are not cached, so each later call
            // retries the full lookup.
            if (t == null) return null;
            Object o = Activator.CreateInstance(t);
            typeCache[className] = t;
            return o;
        }
        private static Type GetImplementationType(string className, string path)
        {
            try
            {
                // Only the first two parts are used: "N.W,Lib,Culture=neutral" looks up N.W in
                // assembly Lib.
                string[] nameParts = className.Split(",".ToCharArray());
                Type t = null;
                try
                {
                    t = Type.GetType(className);
                }
                catch { }
                if (t != null)
                {
                    return t;
                }
                try
                {
                    // A bare name missing from the executing assembly returns null right away when
                    // path is empty.
                    if (nameParts.Length < 2)
                    {
                        t = Assembly.GetExecutingAssembly().GetType(nameParts[0]);
                        if (t != null)
                        {
                            return t;
                        }
                        else if (path == "") return null;
                    }
                    else
                    {
                        t = AppDomain.CurrentDomain.Load(nameParts[1]).GetType(nameParts[0]);
                    }
                }
                catch { }
                if (t != null)
                {
                    return t;
                }
                // Errors from LoadFrom, such as a missing file, reach the caller, since the outer
                // catch rethrows.
                if (path != "")
                {
                    Assembly a = Assembly.LoadFrom(path);
                    t = a.GetType(nameParts[0]);
                    if (t != null)
                    {
                        return t;
                    }
                }

                return t;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
        public ClassLoader()
        {
        }
    }
}
