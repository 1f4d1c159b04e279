/*
 * Converts an object graph to XML and back by reflection over public fields and properties,
 * starting from the type given to the constructor. Serialize walks the value through
 * CreateElementCore, which sends nulls and simple values to CreatePrimitiveElement, collections to
 * CreateArrayElement and other objects to CreateObjectElement, each recursing into
 * CreateElementCore for members and items. Every node carries name, optional type, and value or
 * length attributes. Deserialize mirrors this through ParseElementCore, which picks array, list or
 * object parsing and prefers a recorded type only when the expected type can hold it.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Reflection;
using Newtonsoft.Json;
using System.Xml.Serialization;
using OBVITIX.Util;
using System.Collections.Generic;

namespace OBVITIX.Serializer
{
    public class SXSerializer
    {
        /// <summary>
        /// Document being built or read; each Serialize or Deserialize call replaces it, and every
        /// Create helper makes its nodes from it, so CreateElementCore called on its own needs doc
        /// already set.
        /// </summary>
        private XmlDocument doc;
        private Type mType;
        /// <summary>
        /// Types found by scanning loaded assemblies in GetType, created on the first miss and
        /// searched by FullName.
        /// </summary>
        private List<Type> mTypeCache;
        public SXSerializer(Type t)
        {
            mType = t;
        }
        public bool HumanReadable = false;
        /// <summary>
        /// When true, a null or a value whose ToString is empty writes no element, so on reading
        /// that member keeps what the new instance's constructor gave it. In a collection, length
        /// counts only written children and parsing reads them by position: [a, null, b] writes
        /// children named 0 and 2 with length 2 and reads back as [a, b].
        /// </summary>
        public bool IgnoreEmptyValue;
        public void Serialize(TextWriter writer, object o)
        {
            doc = new XmlDocument();
            XmlElement e = CreateElementCore(o, mType, mType.FullName);
            doc.AppendChild(e);

            XmlWriterSettings setting = new XmlWriterSettings();
            if (HumanReadable) setting.Indent = true;
            else setting.Indent = false;

            XmlWriter w = XmlWriter.Create(writer, setting);
            doc.WriteContentTo(w);
            // Close flushes the buffered XML; CloseOutput stays at its default false, so the
            // caller's TextWriter stays open.
            w.Close();
        }
        public object Deserialize(TextReader reader)
        {
            doc = new XmlDocument();
            // With no resolver, DTDs or external entities named in the input are not fetched
            // during Load.
            doc.XmlResolver = null;
            // Load keeps PreserveWhitespace false, so indentation from HumanReadable output adds
            // no text nodes for the parse loops to cast to XmlElement.
            doc.Load(reader);
            // The last top-level node is taken as the root, which passes over a leading XML
            // declaration; any other node after the root element would fail the cast.
            XmlElement e = (XmlElement)doc.LastChild;
            return ParseElementCore(e, mType);
        }


        #region CreateXMLElement
        //// This function creates any primitives, strings, or null values
        private XmlElement CreatePrimitiveElement(object o, Type t, string baseName)
        {
            // A null is written as a name plus the declared type's full name and no value, which
            // ParseElementCore reads back as null. A non-null value becomes its ToString text,
            // with a type attribute only when the declared type is object: an object member
            // holding 5 gives type System.Int32 and value 5, while an int member gives just value
            // 5.
            if (IgnoreEmptyValue)
            {
                if (o == null) return null;
                if (o.ToString() == "") return null;
            }
            XmlElement newNode = doc.CreateElement("field");
            newNode.SetAttribute("name", baseName);
            if (o == null)
            {
                newNode.SetAttribute("type", t.FullName);
            }
            else
            {
                if (t.Name == "Object")
                {
                    newNode.SetAttribute("type", o.GetType().FullName);
                }
                // DateTime and floating values are written in the current culture's format, and
                // the parse side converts them with the current culture too.
                newNode.SetAttribute("value", o.ToString());
            }
            return newNode;
        }
        //// This function creates any XML element base on OOP's inheritance principle: object
        internal XmlElement CreateElementCore(object o, Type t, string baseName)
        {
            if (o == null)
            {
                return CreatePrimitiveElement(null, t, baseName);
            }
            else
            {
                //check if dbnull
                if (o == System.DBNull.Value)
                {
                    return CreatePrimitiveElement(null, t, baseName);
                }
            }
            //check if generic type nullable
            Type rt = t;
            // A boxed Nullable<T> with a value is a boxed T, so unwrapping to T routes it like a
            // plain T.
            if (IsNullable(t))
            {
                rt = t.GetGenericArguments()[0];
            }
            // check if it is a primitive type, string, or DateTime
            if (rt.Name == "DateTime")
            {
                return CreatePrimitiveElement(o, rt, baseName);
            }
            else if (rt.Name == "String")
            {
                return CreatePrimitiveElement(o, rt, baseName);
            }
            else if (rt.Name == "Type")
            {
                // A Type is stored as its FullName, which carries no assembly name; reading it
                // back relies on GetType's cache and assembly scan.
                return CreatePrimitiveElement(((Type)o).FullName, rt, baseName);
            }
            else if (rt.IsEnum)
            {
                // Enums are stored as their number: a member whose value is 2 gives value "2",
                // which Enum.Parse accepts on reading.
                int enumValue = (int)Convert.ChangeType(o, rt);
                return CreatePrimitiveElement(enumValue, rt, baseName);
            }
            else if (rt.IsPrimitive || rt.IsValueType)
            {
                return CreatePrimitiveElement(o, rt, baseName);
            }

            // check if the type of o is some of ICollection
            else
            {
                // The runtime value decides this branch, so an object-typed member holding a list
                // is still written as a collection.
                Type collectionInterface = o.GetType().GetInterface("System.Collections.ICollection");
                if (collectionInterface != null)
                {
                    //it is collection array
                    return CreateArrayElement(o, t, baseName);
                }
                else
                {
                    // otherwise, it is a regular object that could contain other elements
                    return CreateObjectElement(o, t, baseName);
                }
            }
        }
        //// This function creates XML element for array. It also set length attribute
        private XmlElement CreateArrayElement(object o, Type t, string baseName)
        {
            // Items become children named by index. The type attribute is the declared type's
            // short Name, such as Int32[], which GetType cannot resolve, so parsing falls back to
            // the declared member type.
            XmlElement newNode = doc.CreateElement("field");
            if (o == null)
            {
                return CreatePrimitiveElement(o, t, baseName);
            }
            else
            {
                newNode.SetAttribute("name", baseName);
            }
            ICollection array = (ICollection)o;
            IEnumerator ie = array.GetEnumerator();
            int i = 0;
            while (ie.MoveNext())
            {
                // A null item is typed as object and gets the null form. Simple items pass their
                // own runtime type as declared, so they get no type attribute, and list parsing
                // must take their type from the collection.
                Type subType = ie.Current == null ? typeof(object) : ie.Current.GetType();
                XmlElement subElement = CreateElementCore(ie.Current, subType, i.ToString());
                if (subElement != null) newNode.AppendChild(subElement);
                i++;
            }
            newNode.SetAttribute("type", t.Name);
            newNode.SetAttribute("length", newNode.ChildNodes.Count.ToString());
            return newNode;
        }
        //// This function creates XML element for normal objects
        private XmlElement CreateObjectElement(object o, Type t, string baseName)
        {
            XmlElement newNode;
            // Any object whose declared type equals the root type, nested ones included, is named
            // by RootName instead of field; parsing ignores element names and matches on the name
            // attribute.
            if (t.Equals(mType))
            {
                newNode = doc.CreateElement(RootName(t));
                newNode.SetAttribute("name", baseName);
            }
            else
            {
                newNode = doc.CreateElement("field");
                newNode.SetAttribute("name", baseName);
            }
            Type newType = o.GetType();
            // The runtime type is recorded so that a subclass held in a base-typed member can be
            // rebuilt as the subclass.
            newNode.SetAttribute("type", o.GetType().FullName);
            // Reached when a string, DateTime or struct arrives under a declared type such as
            // object or an interface, since CreateElementCore's simple-type tests look at the
            // declared type.
            if (newType.Name == "String")
            {
                newNode.SetAttribute("value", o.ToString());
                return newNode;
            }
            if (newType.Name == "DateTime")
            {
                newNode.SetAttribute("value", o.ToString());
                return newNode;
            }
            if (newType.IsValueType || newType.IsPrimitive)
            {
                newNode.SetAttribute("value", o.ToString());
                return newNode;
            }
            // GetFields and GetProperties with no flags return public instance and static members,
            // so public static fields and properties are written too.
            FieldInfo[] fields = newType.GetFields();
            foreach (FieldInfo field in fields)
            {
                // first check if the field has the XmlIgnore Attribute
                object[] attrs = field.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
                if (attrs.Length > 0)
                {
                    // if so, skip it
                    continue;
                }
                object fieldValue = field.GetValue(o);
                Type fieldType = field.FieldType;
                XmlElement fieldElement = CreateElementCore(fieldValue, fieldType, field.Name);
                if (fieldElement != null) newNode.AppendChild(fieldElement);
            }
            PropertyInfo[] properties = newType.GetProperties();
            foreach (PropertyInfo field in properties)
            {
                // first check if the field has the XmlIgnore Attribute
                object[] attrs = field.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
                // Read-only properties are written here but skipped on reading, where CanWrite is
                // required.
                if (attrs.Length > 0 || !field.CanRead || field.GetIndexParameters().Length > 0)
                {
                    // if so, or if it has no getter or is an indexer, skip it
                    continue;
                }
                object fieldValue = field.GetValue(o, null);
                Type fieldType = field.PropertyType;
                XmlElement fieldElement = CreateElementCore(fieldValue, fieldType, field.Name);
                if (fieldElement != null) newNode.AppendChild(fieldElement);
            }
            return newNode;
        }
        #endregion

        #region ParseXMLElements
        //// This function parses an XML element to an object
        private Object ParseObjectElement(XmlElement element, Type t)
        {
            Type newType;
            // An unresolved type name gives null, and IsAssignableFrom(null) is false, so the
            // declared type t is used.
            if (element.HasAttribute("type"))
            {
                string typeName = element.GetAttribute("type");
                newType = GetType(typeName);
                if (!t.IsAssignableFrom(newType)) newType = t;
            }
            else
            {
                newType = t;
            }
            if (newType.Name == "String")
            {
                return ParseElementCore(element, newType);
            }
            if (newType.IsValueType || newType.IsPrimitive)
            {
                return ParseElementCore(element, newType);
            }
            // Needs a public parameterless constructor on the chosen type;
            // Activator.CreateInstance throws without one.
            Object retObj = Activator.CreateInstance(newType);
            Type returnType = retObj.GetType();
            IEnumerator ie = element.ChildNodes.GetEnumerator();
            while (ie.MoveNext())
            {
                XmlElement child = (XmlElement)ie.Current;
                string name = child.GetAttribute("name");
                string value = child.GetAttribute("value");
                // Children are matched to members by their name attribute, trying a public field
                // first and then a property; names matching neither are ignored.
                FieldInfo field = returnType.GetField(name);
                if (field != null)
                {
                    // first check if the field has the XmlIgnore Attribute
                    object[] attrs = field.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
                    if (attrs.Length > 0)
                    {
                        // if so, skip it
                        continue;
                    }
                    Object retValue = ParseElementCore(child, field.FieldType);
                    field.SetValue(retObj, retValue);
                }
                else
                {
                    PropertyInfo property = returnType.GetProperty(name);
                    if (property != null && property.CanWrite)
                    {
                        // first check if the field has the XmlIgnore Attribute
                        object[] attrs = property.GetCustomAttributes(typeof(XmlIgnoreAttribute), true);
                        if (attrs.Length > 0)
                        {
                            // if so, skip it
                            continue;
                        }
                        Object retValue = ParseElementCore(child, property.PropertyType);
                        property.SetValue(retObj, retValue, null);
                    }
                }
            }
            return retObj;
        }
        //// This function parses an XML element to an object based on the OOP's inheritance Principle: object
        internal object ParseElementCore(XmlElement element, Type t)
        {
            string typeName = element.GetAttribute("type");
            Type parseType = null;
            // if typeName is not null or empty string, set the return type to this type
            if (typeName != "") parseType = GetType(typeName);
            // else, or if the field cannot hold that type, set the type to the param t
            if (parseType == null || !t.IsAssignableFrom(parseType)) parseType = t;

            // check if generic nullable type, if so, get the underlying type
            bool isNullableType = IsNullable(parseType);
            // An int? member reads as int, and the boxed int then sets the int? member through
            // reflection.
            if (isNullableType) parseType = parseType.GetGenericArguments()[0];

            // null was written with no value, no length and no child elements
            if (element == null || (!element.HasAttribute("value") && !element.HasAttribute("length") && !element.HasChildNodes)) return null;
            string value = element.GetAttribute("value");
            if (parseType == typeof(DateTime))
            {
                return Convert.ToDateTime(value);
            }
            if (parseType == typeof(string))
            {
                return value;
            }
            else if (parseType == typeof(Type))
            {
                return GetType(value);
            }
            if (parseType.IsEnum)
            {
                // Enum.Parse also accepts the numeric text that serialization writes, so "2" maps
                // to the member whose value is 2.
                return Enum.Parse(parseType, value);
            }
            else if (parseType.IsPrimitive || parseType.IsValueType)
            {
                return Convert.ChangeType(value, parseType);
            }
            // check if the typeName is an array or collection
            else
            {
                // Collections are matched by IList: arrays, generic lists, then types whose base
                // class is one of those, and last any other IList such as ArrayList.
                Type listInterface = parseType.GetInterface("System.Collections.IList");
                if (listInterface != null)
                {
                    if (parseType.IsArray)
                    {
                        // it is array type
                        return ParseArrayElement(element, parseType);
                    }
                    else if (parseType.IsGenericType)
                    {
                        return ParseListElement(element, parseType);
                    }
                    else if (parseType.BaseType.IsArray)
                    {
                        return ParseArrayElement(element, parseType);
                    }
                    else if (parseType.BaseType.IsGenericType)
                    {
                        return ParseListElement(element, parseType);
                    }
                    else
                    {
                        return parseDefaultListElement(element, parseType);
                    }
                }
                else
                {
                    // otherwise, it is just a regular object
                    return ParseObjectElement(element, parseType);
                }
            }
        }
        //// This function parses an array element in term of OOP's inheritance principle
        protected Object ParseArrayElement(XmlElement element, Type t)
        {
            // Children are read by position, not by name attribute, for as many as length says.
            string lengthAttr = element.GetAttribute("length");
            int length = NumberUtil.Value<int>(lengthAttr);
            Array retArray = (Array)Activator.CreateInstance(t, length);
            if (length > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    XmlElement child = (XmlElement)element.ChildNodes[i];
                    string typeName = child.GetAttribute("type");
                    Type subType = typeName != "" ? GetType(typeName) : t.GetElementType();
                    // A recorded item type is used only if the element type can hold it, so a
                    // Derived item in a Base[] is rebuilt as Derived.
                    if (!t.GetElementType().IsAssignableFrom(subType)) subType = t.GetElementType();
                    Object retObj = ParseElementCore(child, subType);
                    retArray.SetValue(retObj, i);
                }
            }
            return retArray;
        }
        //// This function parses any list element (including array and generic collection)
        protected Object ParseListElement(XmlElement element, Type t)
        {
            // The item type fallback comes from t's own generic arguments; a class deriving from
            // List<T> has none, so its items without a type attribute are skipped by the continue
            // below.
            IList retList = (IList)Activator.CreateInstance(t);
            Type[] genericArgs = t.GetGenericArguments();
            string lengthAttr = element.GetAttribute("length");
            int length = NumberUtil.Value<int>(lengthAttr);
            if (length > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    XmlElement child = (XmlElement)element.ChildNodes[i];
                    Type subType = null;
                    string typeName = child.GetAttribute("type");
                    if (typeName != "")
                    {
                        subType = GetType(typeName);
                    }
                    // A recorded type that the list's item type cannot hold is dropped in favour
                    // of the item type.
                    if (subType != null && genericArgs.Length > 0 && !genericArgs[0].IsAssignableFrom(subType)) subType = null;
                    if (subType == null)
                    {
                        if (genericArgs != null)
                        {
                            if (genericArgs.Length > 0)
                            {
                                subType = t.GetGenericArguments()[0];
                            }
                        }
                    }
                    if (subType == null)
                    {
                        continue;
                    }
                    object retObj = ParseElementCore(child, subType);
                    retList.Add(retObj);
                }
            }
            return retList;
        }
        /// <summary>
        /// Same walk as ParseListElement for other IList types, but a recorded item type is taken
        /// without checking that it fits; with no generic arguments, items lacking a type attribute
        /// are skipped.
        /// </summary>
        private Object parseDefaultListElement(XmlElement element, Type t)
        {
            IList retList = (IList)Activator.CreateInstance(t);
            Type[] genericArgs = t.GetGenericArguments();
            string lengthAttr = element.GetAttribute("length");
            int length = NumberUtil.Value<int>(lengthAttr);
            if (length > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    XmlElement child = (XmlElement)element.ChildNodes[i];
                    Type subType = null;
                    string typeName = child.GetAttribute("type");
                    if (typeName != "")
                    {
                        subType = GetType(typeName);
                    }
                    if (subType == null)
                    {
                        if (genericArgs != null)
                        {
                            if (genericArgs.Length > 0)
                            {
                                subType = t.GetGenericArguments()[0];
                            }
                        }
                    }
                    if (subType == null)
                    {
                        continue;
                    }
                    object retObj = ParseElementCore(child, subType);
                    retList.Add(retObj);
                }
            }
            return retList;
        }
        #endregion

        /// <summary>
        /// Tries Type.GetType, which handles assembly-qualified names and types in the calling
        /// assembly or the core library, then the cache, then every loaded assembly, caching the
        /// first match. Misses are not cached, so a name that never resolves rescans all assemblies
        /// each time.
        /// </summary>
        private Type GetType(string typeName)
        {
            Type t = Type.GetType(typeName);
            if (t == null)
            {
                if (mTypeCache == null) mTypeCache = new List<Type>();
                for (int i = 0; i < mTypeCache.Count; i++)
                {
                    if (mTypeCache[i].FullName == typeName)
                    {
                        t = mTypeCache[i];
                        break;
                    }
                }
            }
            if (t == null)
            {
                AppDomain cd = AppDomain.CurrentDomain;
                Assembly[] assemblies = cd.GetAssemblies();
                for (int i = 0; i < assemblies.Length; i++)
                {
                    t = assemblies[i].GetType(typeName);
                    if (t != null)
                    {
                        mTypeCache.Add(t);
                        break;
                    }
                }
            }
            return t;
        }
        private string RootName(Type t)
        {
            // A backtick is not a legal XML name character, so a generic root such as List`1
            // becomes List_1.
            string name = t.Name;
            if (name.IndexOf("`") >= 0)
                name = name.Replace("`", "_");
            return name;
        }
        private bool IsNullable(Type type)
        {
            if (type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() == typeof(Nullable<>)) return true;
            }
            return false;
        }
    }
}
