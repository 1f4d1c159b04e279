/*
 * Writes an object graph as tab-indented lines of text and rebuilds it by reflection. Each line
 * holds a name, an optional ':type', an optional ';count' and an optional '=value', and its number
 * of leading tabs gives its depth in the tree. Serialization recurses from the root: scalars are
 * written as values, collections as a count header followed by their items, and other objects as a
 * type header followed by their public fields and readable properties. Deserialization reads one
 * line at a time through ReadNext into the shared fields sBuffer, sType, sFieldName, nLength and
 * sValue. Each parse method starts with its own header line already read and returns with the
 * reader on the first line after its element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;

namespace OBVITIX.Serializer {
    public class DscnSerializer {

        /// <summary>
        /// The root's declared type, used for the root's name when writing and as its fallback type
        /// when reading.
        /// </summary>
        private Type mType;
        private TextWriter mWriter;
        private TextReader mReader;
        /// <summary>
        /// These fields hold the current line and its parsed parts. ReadNext overwrites them all on
        /// every call, so they must be read before the next ReadNext.
        /// </summary>
        private string sBuffer;
        private string sType;
        private string sFieldName;
        private int nLength;
        private string sValue;
        /// <summary>
        /// Holds types found by scanning loaded assemblies, keyed by the name looked up; each
        /// Deserialize starts it empty.
        /// </summary>
        private Dictionary<string, Type> TypeCache;

        public DscnSerializer(Type t) {
            mType = t;
        }

        public void Serialize(TextWriter writer, object obj) {
            mWriter = writer;
            SerializeElement(obj, mType, mType.Name, 0);
        }

        /// <summary>
        /// One tab per level, so level 2 gives two tabs, which getLevel counts back when reading.
        /// </summary>
        private string lvString(int lv) {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < lv; i++) {
                sb.Append("\t");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Null and DBNull write nothing, so the member is absent from the output and keeps its
        /// default value when read back. Nullable&lt;T&gt; is written as its T.
        /// </summary>
        private void SerializeElement(object o, Type t, string baseName, int lv) {
            if (o == null) return;
            if (o == DBNull.Value) return;

            Type type = t;
            if (IsNullable(t)) {
                type = t.GetGenericArguments()[0];
            }

            // Strings and DateTimes go through escape so that tabs and line breaks inside them
            // cannot break the line structure. The DateTime text uses the current culture, as does
            // Convert.ToDateTime when reading.
            if (type.Name == "DateTime") {
                mWriter.WriteLine(lvString(lv) + baseName + "=" + escape(o.ToString()));
            } else if (type.Name == "String") {
                mWriter.WriteLine(lvString(lv) + baseName + "=" + escape(o.ToString()));
            } else if (type.Name == "Type") {
                // Type values are written by FullName and read back through GetType.
                mWriter.WriteLine(lvString(lv) + baseName + "=" + ((Type)o).FullName);
            } else if (type.IsEnum) {
                // Enums are written as their integer value, which parseElement turns back with
                // Enum.ToObject.
                int value = (int)Convert.ChangeType(o, type);
                mWriter.WriteLine(lvString(lv) + baseName + "=" + escape(value.ToString()));
            } else if (type.IsPrimitive || type.IsValueType) {
                if (type.Name == "Object") {
                    mWriter.WriteLine(lvString(lv) + baseName + ":" + o.GetType().FullName + "=" + escape(o.ToString()));
                } else {
                    mWriter.WriteLine(lvString(lv) + baseName + "=" + escape(o.ToString()));
                }
            } else if (t.Name == "Object") {
                mWriter.WriteLine(lvString(lv) + baseName + ":" + o.GetType().FullName + "=" + escape(o.ToString()));
            } else {
                // Generic declared types with two or more type arguments, such as dictionaries,
                // are left out entirely, even though they are collections.
                if (t.IsGenericType) {
                    Type[] args = t.GetGenericArguments();
                    if (args.Length > 1) return;
                }
                // The choice between a list and an object depends on the runtime type: anything
                // implementing ICollection is written as a counted list.
                Type collection = o.GetType().GetInterface("System.Collections.ICollection");
                if (collection != null) {
                    SerializeArrayElement(o, t, baseName, lv);
                } else {
                    SerializeObject(o, t, baseName, lv);
                }
            }
        }

        /// <summary>
        /// Writes the header name:RuntimeFullName, then every public field and every readable,
        /// non-indexed public property one level deeper, skipping members marked XmlIgnore.
        /// parseObjectElement matches these members back by name.
        /// </summary>
        private void SerializeObject(object o, Type t, string baseName, int lv) {
            Type type = o.GetType();
            mWriter.WriteLine(lvString(lv) + baseName + ":" + o.GetType().FullName);

            FieldInfo[] fields = type.GetFields();
            foreach (FieldInfo field in fields) {
                if (field.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length > 0) continue;
                object value = field.GetValue(o);
                SerializeElement(value, field.FieldType, field.Name, lv + 1);
            }

            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo property in properties) {
                if (property.GetCustomAttributes(typeof(XmlIgnoreAttribute), true).Length > 0 || !property.CanRead || property.GetIndexParameters().Length > 0) continue;
                object value = property.GetValue(o, null);
                SerializeElement(value, property.PropertyType, property.Name, lv + 1);
            }
        }

        /// <summary>
        /// The header is name:ShortTypeName;count using t.Name, for example List`1 or Int32[].
        /// Reading resolves this name with GetType and falls back to the declared type when it
        /// can't.
        /// </summary>
        private void SerializeArrayElement(object o, Type t, string baseName, int lv) {
            if (o == null) return;
            ICollection collection = (ICollection)o;
            IEnumerator enumerator = collection.GetEnumerator();
            // null items write no line, so they are not counted
            int count = 0;
            foreach (object item in collection) if (item != null && item != DBNull.Value) count++;
            mWriter.WriteLine(lvString(lv) + baseName + ":" + t.Name + ";" + count.ToString());
            // Items are named by position. Value-type items also carry their full type name, as in
            // 2:System.Int32=7, so untyped lists can rebuild them. Null items write nothing but
            // still advance index.
            int index = 0;
            while (enumerator.MoveNext()) {
                if (enumerator.Current == null) {
                    SerializeElement(enumerator.Current, null, index.ToString(), lv + 1);
                } else {
                    Type itemType = enumerator.Current.GetType();
                    if (itemType.IsPrimitive || itemType.IsValueType) {
                        SerializeElement(enumerator.Current, itemType, index.ToString() + ":" + itemType.FullName, lv + 1);
                    } else {
                        SerializeElement(enumerator.Current, itemType, index.ToString(), lv + 1);
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Returns null when the input is empty or its first line is blank; otherwise the first
        /// line is parsed as the root. The elapsed time in milliseconds is written to Trace.
        /// </summary>
        public object Deserialize(TextReader reader) {
            TypeCache = new Dictionary<string, Type>();
            Stopwatch watch = new Stopwatch();
            watch.Start();
            mReader = reader;
            ReadNext();
            if (sBuffer == null) return null;
            if (sBuffer == "") return null;
            object result = parseElement(sBuffer, mType);
            watch.Stop();
            Trace.WriteLine("ellapsed " + watch.ElapsedMilliseconds.ToString());
            return result;
        }

        /// <summary>
        /// spec is the current line. A type recorded in the line overrides the declared type t when
        /// it resolves. Scalars take their value from the same line and advance one line;
        /// everything else is dispatched by whether it implements IList and how it is declared.
        /// </summary>
        private object parseElement(string spec, Type t) {
            Type type = null;
            if (sType != "") type = GetType(sType);
            if (type == null) type = t;
            if (IsNullable(type)) type = type.GetGenericArguments()[0];

            object value;
            if (type == typeof(DateTime)) {
                value = Convert.ToDateTime(sValue);
                ReadNext();
                return value;
            } else if (type == typeof(string)) {
                value = sValue;
                ReadNext();
                return value;
            } else if (type == typeof(Type)) {
                Type typeValue = GetType(sValue);
                ReadNext();
                return typeValue;
            } else if (type.IsEnum) {
                value = Enum.ToObject(type, int.Parse(sValue));
                ReadNext();
                return value;
            } else if (type.IsPrimitive || type.IsValueType) {
                // Convert.ChangeType parses with the current culture, matching the
                // culture-dependent ToString used when writing.
                value = Convert.ChangeType(sValue, type);
                ReadNext();
                return value;
            }

            // Types without IList are read as objects whose members are matched by name.
            Type list = type.GetInterface("System.Collections.IList");
            if (list == null) {
                return parseObjectElement(spec, type);
            }
            if (type.IsArray) {
                return parseArrayElement(spec, type);
            } else if (type.IsGenericType) {
                return parseListElement(spec, type);
            } else if (type.BaseType.IsArray) {
                return parseArrayElement(spec, type);
            } else if (type.BaseType.IsGenericType) {
                return parseListElement(spec, type);
            } else {
                return parseDefaultListElement(spec, type);
            }
        }

        /// <summary>
        /// The array is created with the count from the header line, and that many item lines
        /// follow. Each item uses its own recorded type when it resolves and the array's element
        /// type otherwise. With a zero count only the header line is consumed.
        /// </summary>
        private object parseArrayElement(string spec, Type t) {
            Array array = (Array)Activator.CreateInstance(t, new object[] { nLength });
            if (nLength > 0) {
                int count = nLength;
                ReadNext();
                for (int i = 0; i < count; i++) {
                    Type itemType = sType != "" ? GetType(getSerializedTypeName(sBuffer)) : t.GetElementType();
                    if (itemType == null) itemType = t.GetElementType();
                    object item = parseElement(sBuffer, itemType);
                    array.SetValue(item, i);
                }
            } else {
                ReadNext();
            }
            return array;
        }

        /// <summary>
        /// Needs a parameterless constructor. Reads up to the header's count of items and stops
        /// early at end of input. An item with neither a resolvable recorded type nor a generic
        /// argument is passed over one line at a time.
        /// </summary>
        private object parseListElement(string spec, Type t) {
            IList list = (IList)Activator.CreateInstance(t);
            Type[] args = t.GetGenericArguments();
            if (nLength > 0) {
                int count = nLength;
                ReadNext();
                for (int i = 0; i < count; i++) {
                    Type itemType = null;
                    if (sBuffer == null) break;
                    if (sType != "") {
                        itemType = GetType(sType);
                    }
                    if (itemType == null && args != null && args.Length > 0) {
                        itemType = t.GetGenericArguments()[0];
                    }
                    if (itemType == null) {
                        ReadNext();
                    } else {
                        object item = parseElement(sBuffer, itemType);
                        list.Add(item);
                    }
                }
            } else {
                ReadNext();
            }
            return list;
        }

        private object parseDefaultListElement(string spec, Type t) {
            IList list = (IList)Activator.CreateInstance(t);
            if (nLength > 0) {
                int count = nLength;
                ReadNext();
                for (int i = 0; i < count; i++) {
                    Type itemType = null;
                    if (sBuffer == null) break;
                    if (sType != "") {
                        itemType = GetType(sType);
                    }
                    if (itemType == null) {
                        Type[] args = t.GetGenericArguments();
                        if (args != null && args.Length > 0) {
                            itemType = t.GetGenericArguments()[0];
                        }
                    }
                    if (itemType == null) {
                        list.Add(sValue);
                        ReadNext();
                    } else {
                        object item = parseElement(sBuffer, itemType);
                        list.Add(item);
                    }
                }
            } else {
                ReadNext();
            }
            return list;
        }

        /// <summary>
        /// Counts leading tabs, so "\t\tId=3" gives 2. null, meaning end of input, gives 0, which
        /// ends every object loop.
        /// </summary>
        private int getLevel(string s) {
            if (s == null) return 0;
            int level = 0;
            for (int i = 0; i < s.Length; i++) {
                if (s.Substring(i, 1) != "\t") break;
                level++;
            }
            return level;
        }

        /// <summary>
        /// level is the header's depth, and every following line deeper than it is a member. An
        /// unresolvable recorded type skips the whole subtree and yields null. Members are matched
        /// by name, first as a public field and then as a writable property; unknown names are
        /// skipped together with their nested lines. Members missing from the input keep the values
        /// set by the parameterless constructor.
        /// </summary>
        private object parseObjectElement(string spec, Type t) {
            Type type = t;
            if (sType != "") type = GetType(sType);
            if (type == null) {
                skipElement(spec);
                return null;
            }
            if (IsNullable(type)) type = type.GetGenericArguments()[0];

            object obj = Activator.CreateInstance(type);
            Type objType = obj.GetType();
            int level = getLevel(spec);
            ReadNext();
            int current = getLevel(sBuffer);
            // Each parseElement call leaves the reader on the line after its member, so depth is
            // checked again before every member.
            while (current > level) {
                if (sBuffer == null) break;
                current = getLevel(sBuffer);
                if (current <= level) break;

                string name = sFieldName;
                FieldInfo field = objType.GetField(name);
                if (field != null) {
                    object value = parseElement(sBuffer, field.FieldType);
                    field.SetValue(obj, value);
                } else {
                    PropertyInfo property = objType.GetProperty(name);
                    if (property != null && property.CanWrite) {
                        object value = parseElement(sBuffer, property.PropertyType);
                        property.SetValue(obj, value, null);
                    } else {
                        skipElement(sBuffer);
                    }
                }
            }
            return obj;
        }

        // reads past a line and the lines nested below it
        private void skipElement(string spec) {
            // End of input reads as level 0, so skipping also stops there.
            int level = getLevel(spec);
            ReadNext();
            while (getLevel(sBuffer) > level) ReadNext();
        }

        /// <summary>
        /// Splits the next line at its first '=', ':' and ';'. For "\tItems:List`1;3" the ':' is at
        /// 6 and the ';' at 13, and the missing '=' is taken as the length 15, giving field Items,
        /// type List`1 and length 3. At end of input every part is reset to empty or zero.
        /// </summary>
        private void ReadNext() {
            sBuffer = mReader.ReadLine();
            if (sBuffer == null) {
                sType = "";
                sValue = "";
                nLength = 0;
                sFieldName = "";
                return;
            }
            int valuePos = sBuffer.IndexOf("=");
            int typePos = sBuffer.IndexOf(":");
            int lengthPos = sBuffer.IndexOf(";");
            if (valuePos < 0) valuePos = sBuffer.Length;
            if (lengthPos < 0) lengthPos = valuePos;
            // A ';' or ':' after the '=' belongs to the value and is moved back to the '='
            // position. So "Name=a:b" gives field Name, no type and value "a:b".
            if (lengthPos > valuePos) lengthPos = valuePos;
            if (typePos < 0) typePos = lengthPos;
            if (typePos > valuePos) typePos = lengthPos;

            sFieldName = sBuffer.Substring(0, typePos).Replace("\t", "");
            if (lengthPos > typePos) sType = sBuffer.Substring(typePos + 1, lengthPos - typePos - 1);
            else sType = "";
            // The text between ';' and '=' must be a whole number, or int.Parse throws.
            if (valuePos > lengthPos) nLength = int.Parse(sBuffer.Substring(lengthPos + 1, valuePos - lengthPos - 1));
            else nLength = 0;
            if (valuePos < sBuffer.Length) sValue = unescape(sBuffer.Substring(valuePos + 1));
            else sValue = "";
        }

        private bool IsNullable(Type type) {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)) return true;
            return false;
        }

        /// <summary>
        /// Tries Type.GetType, then the cache, then each loaded assembly in order. Only names found
        /// by the scan are cached, and a type in an assembly that is not loaded yet comes back
        /// null.
        /// </summary>
        private Type GetType(string typeName) {
            Type type = Type.GetType(typeName);
            if (type == null) {
                if (TypeCache == null) TypeCache = new Dictionary<string, Type>();
                if (TypeCache.ContainsKey(typeName)) type = TypeCache[typeName];
            }
            if (type == null) {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                for (int i = 0; i < assemblies.Length; i++) {
                    type = assemblies[i].GetType(typeName);
                    if (type != null) {
                        TypeCache.Add(typeName, type);
                        break;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Returns the text between the first ':' and the first '=' or the line end. It is empty
        /// when there is no ':' or the ':' comes after the '='.
        /// </summary>
        private string getSerializedTypeNameBase(string s) {
            int typePos = s.IndexOf(":");
            if (typePos < 0) return "";
            int valuePos = s.IndexOf("=");
            if (valuePos < 0) return s.Substring(typePos + 1);
            if (typePos > valuePos) return "";
            return s.Substring(typePos + 1, valuePos - typePos - 1);
        }

        /// <summary>
        /// Drops a ;count suffix, so "\t0:List`1;2" gives List`1.
        /// </summary>
        private string getSerializedTypeName(string s) {
            string typeName = getSerializedTypeNameBase(s);
            int lengthPos = typeName.IndexOf(";");
            if (lengthPos < 0) return typeName;
            return typeName.Substring(0, lengthPos);
        }

        private string escape(string s) {
            if (s == null || s.Length == 0) return "";

            int len = s.Length;
            StringBuilder sb = new StringBuilder(len + 4);
            for (int i = 0; i < len; i++) {
                char c = s[i];
                if (c == '\\' || c == '"' || c == '>') {
                    sb.Append('\\');
                    sb.Append(c);
                } else if (c == '\b') {
                    sb.Append("\\b");
                } else if (c == '\t') {
                    sb.Append("\\t");
                } else if (c == '\n') {
                    sb.Append("\\n");
                } else if (c == '\f') {
                    sb.Append("\\f");
                } else if (c == '\r') {
                    sb.Append("\\r");
                } else if (c < ' ') {
                    int code = c;
                    sb.Append("\\u" + code.ToString("x4"));
                } else {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reverses escape. A backslash followed by b, t, n, f or r gives that control character,
        /// and u reads the next four characters as hex. Any other character after a backslash is
        /// kept as it is, which restores \\, \" and \&gt;. A raw NUL, LF or CR throws, and empty
        /// input returns an empty string.
        /// </summary>
        private string unescape(string s) {
            if (s == null) return null;

            int pos = 0;
            char[] chars = s.ToCharArray();
            bool more = !string.IsNullOrEmpty(s);
            StringBuilder sb = new StringBuilder();
            while (more) {
                char c = chars[pos++];
                if (c == '\0' || c == '\n' || c == '\r') {
                    throw new Exception("Unterminated string");
                }
                if (c == '\\') {
                    c = chars[pos++];
                    switch (c) {
                        case 'b':
                            sb.Append('\b');
                            break;
                        case 't':
                            sb.Append('\t');
                            break;
                        case 'n':
                            sb.Append('\n');
                            break;
                        case 'f':
                            sb.Append('\f');
                            break;
                        case 'r':
                            sb.Append('\r');
                            break;
                        case 'u':
                            string hex = new string(new char[] { chars[pos], chars[pos + 1], chars[pos + 2], chars[pos + 3] });
                            pos += 4;
                            sb.Append((char)int.Parse(hex, NumberStyles.HexNumber));
                            break;
                        default:
                            sb.Append(c);
                            break;
                    }
                } else {
                    sb.Append(c);
                }
                if (pos >= chars.Length) break;
            }
            return sb.ToString();
        }
    }
}
