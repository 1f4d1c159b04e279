/*
 * Converts object graphs to and from JavaScriptObject and JavaScriptArray trees by reflection,
 * with the Type given to the constructor as the root for parsing. ToJSON sends each value through
 * CreateElementCore, which chooses between text, number, array and nested object node; each object
 * node names its runtime type under "__Type" and holds its public fields and readable properties.
 * FromJSON reverses this through ParseObjectElement and ParseElementCore, creating instances and
 * setting the matching members. Members marked JavaScriptSerializeIgnoreAttribute are skipped in
 * both directions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Collections;
using Newtonsoft.Json;
using OBVITIX.Util;

namespace OBVITIX.Serializer
{
    public class JSONConverter
    {
        /// <summary>
        /// Tree produced by the last ToJSON call; FromJSON works on its own argument, not on this
        /// field.
        /// </summary>
        private JavaScriptObject doc;
        /// <summary>
        /// Root type; in FromJSON it is used when the tree has no "__Type" or names a type not
        /// assignable to it.
        /// </summary>
        private Type mType;
        /// <summary>
        /// Types found by scanning the loaded assemblies, so GetType skips the scan for a name seen
        /// before; created on first use.
        /// </summary>
        private List<Type> mTypeCache;

        public JSONConverter(Type t)
        {
            mType = t;
        }

        /// <summary>
        /// Converts the object into a JSON object.
        /// </summary>
        public JavaScriptObject ToJSON(object o)
        {
            // Any exception raised while walking the graph is written to the debug output with its
            // stack trace, and ToJSON then returns null instead of throwing.
            try
            {
                doc = CreateObjectElement(o, mType);
                return doc;
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.StackTrace);
            }
            finally
            {
            }
            return null;
        }

        /// <summary>
        /// Chooses by declared type t after unwrapping Nullable&lt;T&gt;: null and DBNull become
        /// null, DateTime becomes current-culture ToString() text, a string stays as is, a Type
        /// becomes its full name such as "System.Int32", and other value types pass unchanged.
        /// </summary>
        internal object CreateElementCore(object o, Type t)
        {
            if (o == null)
            {
                return null;
            }
            else if (o == DBNull.Value)
            {
                return null;
            }

            Type valueType = t;
            if (IsNullable(t))
            {
                valueType = t.GetGenericArguments()[0];
            }

            if (valueType.Name == "DateTime")
            {
                return o.ToString();
            }
            else if (valueType.Name == "String")
            {
                return o;
            }
            else if (valueType.Name == "Type")
            {
                return ((Type)o).FullName;
            }
            else if (valueType.IsEnum)
            {
                // An enum is written as its value cast to int, e.g. a member with value 2 becomes
                // 2 rather than its name.
                return (int)Convert.ChangeType(o, valueType);

            }
            else if (valueType.IsPrimitive || valueType.IsValueType)
            {
                if (valueType.Name == "Object")
                {
                    return CreateObjectElement(o, t);
                }
                return o;
            }
            else
            {
                // Every declared type that is not a value type lands here, object included, and
                // the test uses the runtime type; so a boxed 5 in an object field becomes a node
                // with "__Type" "System.Int32" and "__Value" "5".
                Type collectioninterface = o.GetType().GetInterface("System.Collections.ICollection");
                if (collectioninterface != null)
                {
                    return CreateArrayElement(o, t);
                }
                else
                {
                    return CreateObjectElement(o, t);
                }
            }
        }

        /// <summary>
        /// Converts each item by its own runtime type, so a List&lt;object&gt; holding 1, "a" and
        /// null becomes [1, "a", null].
        /// </summary>
        private JavaScriptArray CreateArrayElement(object o, Type t)
        {
            JavaScriptArray aElement = new JavaScriptArray();
            if (o == null)
            {
                return aElement;
            }

            ICollection ie = (ICollection)o;
            IEnumerator iCollect = ie.GetEnumerator();

            while (iCollect.MoveNext())
            {
                Type eleType = iCollect.Current == null ? typeof(object) : iCollect.Current.GetType();
                object eleVal = CreateElementCore(iCollect.Current, eleType);
                aElement.Add(eleVal);
            }
            return aElement;
        }

        /// <summary>
        /// Strings, DateTime and other value types get only their text under "__Value"; any other
        /// object gets one entry per member, keyed by the member name and holding its converted
        /// value.
        /// </summary>
        private JavaScriptObject CreateObjectElement(object o, Type t)
        {
            JavaScriptObject eElement = new JavaScriptObject();
            Type objType = o.GetType();

            eElement.Add("__Type", o.GetType().FullName);
            if (objType.Name == "String")
            {
                eElement.Add("__Value", o.ToString());
                return eElement;
            }
            else if (objType.Name == "DateTime")
            {
                eElement.Add("__Value", o.ToString());
                return eElement;
            }
            else if (objType.IsValueType || objType.IsPrimitive)
            {
                eElement.Add("__Value", o.ToString());
                return eElement;
            }

            FieldInfo[] fInfo = objType.GetFields();
            FieldInfo info;

            object[] attr;
            object fieldValue;
            Type fieldType;
            object retValue;

            foreach (FieldInfo fld in fInfo)
            {
                info = fld;
                attr = info.GetCustomAttributes(typeof(JavaScriptSerializeIgnoreAttribute), true);
                if (attr.Length > 0)
                {
                    continue;
                }

                fieldValue = info.GetValue(o);
                fieldType = info.FieldType;
                retValue = CreateElementCore(fieldValue, fieldType);
                eElement.Add(info.Name, retValue);
            }

            PropertyInfo[] pInfo = objType.GetProperties();
            foreach (PropertyInfo propInfo in pInfo)
            {
                attr = propInfo.GetCustomAttributes(typeof(JavaScriptSerializeIgnoreAttribute), true);
                // Properties that cannot be read or that take index parameters are skipped, since
                // GetValue with no index would fail for them.
                if (attr.Length > 0 || !propInfo.CanRead || propInfo.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                fieldValue = propInfo.GetValue(o, null);
                fieldType = propInfo.PropertyType;
                retValue = CreateElementCore(fieldValue, fieldType);
                eElement.Add(propInfo.Name, retValue);
            }

            return eElement;
        }

        public object FromJSON(JavaScriptObject doc)
        {
            return ParseObjectElement(doc, mType);
        }

        private object ParseObjectElement(JavaScriptObject element, Type t)
        {
            Type cType;
            // When "__Type" names a type assignable to t, that type is created instead, so a Dog
            // saved under an Animal member comes back as a Dog; otherwise t is used.
            if (element.ContainsKey("__Type"))
            {
                string asmType = element["__Type"].ToString();
                cType = GetType(asmType);
                // items of an object list come here typed as JavaScriptObject and may hold any type
                if (!t.IsAssignableFrom(cType) && t != typeof(JavaScriptObject)) cType = t;
            }
            else
            {
                cType = t;
            }

            // Strings and value types saved as typed nodes keep their data under "__Value", which
            // is converted to the named type; this is how boxed values written by
            // CreateObjectElement round-trip.
            if (cType.Name == "String")
            {
                return ParseElementCore(element["__Value"], cType);
            }
            else if (cType.IsValueType || cType.IsPrimitive)
            {
                return ParseElementCore(element["__Value"], cType);
            }

            // cType needs a public parameterless constructor; otherwise Activator.CreateInstance
            // throws and, as FromJSON does not catch, the exception reaches the caller.
            object rootObject = Activator.CreateInstance(cType);
            Type objTypeForParse = rootObject.GetType();

            // Each key is matched to a public field first and then to a writable public property
            // of the same name; keys matching neither, such as "__Type" on a class with no such
            // member, are ignored.
            IEnumerator iCollect = element.Keys.GetEnumerator();
            while (iCollect.MoveNext())
            {
                FieldInfo fieldInfo = objTypeForParse.GetField(iCollect.Current.ToString());
                object[] attr;
                if (fieldInfo != null)
                {
                    attr = fieldInfo.GetCustomAttributes(typeof(JavaScriptSerializeIgnoreAttribute), true);
                    if (attr.Length > 0)
                    {
                        continue;
                    }

                    object jsonValue = element[iCollect.Current.ToString()];
                    object retValue = ParseElementCore(jsonValue, fieldInfo.FieldType);
                    fieldInfo.SetValue(rootObject, retValue);
                }
                else
                {
                    PropertyInfo propInfo = objTypeForParse.GetProperty(iCollect.Current.ToString());
                    if (propInfo != null && propInfo.CanWrite)
                    {
                        attr = propInfo.GetCustomAttributes(typeof(JavaScriptSerializeIgnoreAttribute), true);
                        if (attr.Length > 0)
                        {
                            continue;
                        }

                        object jsonValue = element[iCollect.Current.ToString()];
                        object retValue = ParseElementCore(jsonValue, propInfo.PropertyType);
                        propInfo.SetValue(rootObject, retValue, null);
                    }
                    else
                    {
                    }
                }
            }
            return rootObject;
        }

        /// <summary>
        /// Converts one JSON value to declared type t after unwrapping Nullable&lt;T&gt;: null
        /// stays null, numbers and booleans go through the matching NumberUtil call, a Type name
        /// through GetType, and enums through Enum.Parse, where "2" gives the member whose value is
        /// 2.
        /// </summary>
        internal object ParseElementCore(object element, Type t)
        {
            Type valueType = t;
            bool isNullableType = IsNullable(t);

            if (isNullableType) valueType = t.GetGenericArguments()[0];
            if (element == null) return null;

            if (valueType == typeof(string))
            {
                return element.ToString();
            }
            else if (valueType == typeof(Int32))
            {
                return NumberUtil.IntValue(element);
            }
            else if (valueType == typeof(Byte))
            {
                return NumberUtil.ByteValue(element);
            }

            else if (valueType == typeof(Int16))
            {
                return NumberUtil.ShortValue(element);
            }
            else if (valueType == typeof(Int64))
            {
                return NumberUtil.LongValue(element);
            }
            else if (valueType == typeof(Boolean))
            {
                return NumberUtil.BoolValue(element);
            }
            else if (valueType == typeof(DateTime))
            {
                return Convert.ToDateTime(element);
            }
            else if (valueType == typeof(decimal))
            {
                return NumberUtil.DecimalValue(element);
            }
            else if (valueType == typeof(float))
            {
                return NumberUtil.FloatValue(element);
            }
            else if (valueType == typeof(double))
            {
                return NumberUtil.DoubleValue(element);
            }
            else if (valueType == typeof(Type))
            {
                return GetType(element.ToString());
            }
            else if (valueType.IsEnum)
            {
                return Enum.Parse(valueType, element.ToString());
            }
            else if (t.IsPrimitive || t.IsValueType)
            {
                return element;
            }
            else if (element is JavaScriptArray)
            {
                // A JSON array fills only IList types: a T[] via ParseArrayElement, a generic type
                // via ParseListElement, any other list such as ArrayList via
                // parseDefaultListElement; for other target types the result is null.
                Type collectioninterface = valueType.GetInterface("System.Collections.IList");
                if (collectioninterface != null)
                {
                    if (valueType.IsArray)
                    {
                        return ParseArrayElement((JavaScriptArray)element, valueType);
                    }
                    else if (valueType.IsGenericType)
                    {
                        return ParseListElement((JavaScriptArray)element, valueType);
                    }
                    else
                    {
                        return parseDefaultListElement((JavaScriptArray)element, valueType);
                    }
                }
                else return null;
            }
            else if (element is JavaScriptObject)
            {
                return ParseObjectElement((JavaScriptObject)element, t);
            }

            // Anything else comes back as text, so for a member declared as object a bare 5
            // returns "5", whereas a boxed value written by ToJSON arrives as a typed node and
            // round-trips.
            return element.ToString();
        }

        /// <summary>
        /// Creates a T[] of the JSON array's length and fills it by index; for an object[] each
        /// item is parsed by its own runtime type, so numbers are not turned into text.
        /// </summary>
        protected object ParseArrayElement(JavaScriptArray element, Type t)
        {
            Array arrayObject = (Array)Activator.CreateInstance(t, element.Count);

            for (int c = 0; c < element.Count; c++)
            {
                object aElement = element[c];
                Type compoType = t.GetElementType();
                if (compoType == typeof(object) && aElement != null) compoType = aElement.GetType();

                object retValue = ParseElementCore(aElement, compoType);
                arrayObject.SetValue(retValue, c);
            }

            return arrayObject;
        }

        /// <summary>
        /// Builds a List&lt;&gt; over t's type arguments, e.g. List&lt;int&gt; for t =
        /// List&lt;int&gt;, adding each item through a reflected Add call; object items are parsed
        /// by their own runtime type.
        /// </summary>
        protected object ParseListElement(JavaScriptArray element, Type t)
        {
            Type genericListType = typeof(List<>);
            Type objType = t;
            Type aType = objType.GetGenericTypeDefinition();
            Type[] arg = t.GetGenericArguments();
            Type concreteType = genericListType.MakeGenericType(arg);
            IList returnList = (IList)Activator.CreateInstance(concreteType);

            for (int cnt = 0; cnt < element.Count; cnt++)
            {
                object aElement = element[cnt];
                Type compoType = arg[0];
                if (compoType == typeof(object) && aElement != null) compoType = aElement.GetType();
                object retValue = ParseElementCore(aElement, compoType);
                concreteType.InvokeMember("Add",
                    BindingFlags.InvokeMethod, null, returnList, new object[] { retValue });
            }

            return returnList;
        }

        /// <summary>
        /// Creates t through its parameterless constructor and adds each item parsed by its runtime
        /// type; null items are added as null.
        /// </summary>
        private object parseDefaultListElement(JavaScriptArray element, Type t)
        {
            IList returnList = (IList)Activator.CreateInstance(t);
            for (int cnt = 0; cnt < element.Count; cnt++)
            {
                object aElement = element[cnt];
                Type compoType = aElement == null ? typeof(object) : aElement.GetType();
                object retValue = ParseElementCore(aElement, compoType);
                returnList.Add(retValue);
            }

            return returnList;
        }

        /// <summary>
        /// Tries Type.GetType, which finds names in mscorlib and the calling assembly, then the
        /// cache, then each loaded assembly in turn, caching the first hit; returns null when
        /// nothing matches.
        /// </summary>
        private Type GetType(string typeName)
        {
            Type aType = Type.GetType(typeName);
            if (aType == null)
            {
                // The cache is created here before the scan below adds to it; the scan runs only
                // when this branch has already run.
                if (mTypeCache == null) mTypeCache = new List<Type>();
                for (int i = 0; i < mTypeCache.Count; i++)
                {
                    if (mTypeCache[i].FullName == typeName)
                    {
                        aType = mTypeCache[i];
                        break;
                    }
                }
            }

            if (aType == null)
            {
                AppDomain aDomain = AppDomain.CurrentDomain;
                Assembly[] asms = aDomain.GetAssemblies();
                for (int i = 0; i < asms.Length; i++)
                {
                    aType = asms[i].GetType(typeName);
                    if (aType != null)
                    {
                        mTypeCache.Add(aType);
                        break;
                    }
                }
            }
            return aType;
        }

        /// <summary>
        /// Replaces the backtick in a generic type's name with an underscore, e.g. List`1 becomes
        /// List_1.
        /// </summary>
        private string RootName(Type t)
        {
            string typeName = t.Name;
            if (typeName.IndexOf("`") > -1) typeName = typeName.Replace("`", "_");
            return typeName;
        }


        /// <summary>
        /// True only for Nullable&lt;T&gt; types such as int?; other structs and all reference
        /// types give false.
        /// </summary>
        private bool IsNullable(Type type)
        {
            if (type.IsGenericType)
                if (type.GetGenericTypeDefinition() == typeof(Nullable<>)) return true;

            return false;
        }
    }
    
    /// <summary>
    /// Marks public fields or properties that both ToJSON and FromJSON skip.
    /// </summary>
    public class JavaScriptSerializeIgnoreAttribute : Attribute
    {
        public JavaScriptSerializeIgnoreAttribute() { }
    }
}
