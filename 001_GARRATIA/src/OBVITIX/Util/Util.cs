/*
 * Static helpers for hex digests of UTF-8 strings, fixed culture lookups, concatenating lists and
 * byte arrays, converting a value to a target type, and copying enumerables into lists or arrays.
 * FixValue is the main converter. It unwraps Nullable<T> and passes null through, then dispatches
 * on the underlying type to NumberUtil, DateUtil or a type-name lookup. For enums and other value
 * types it returns the value unchanged, and for any other type it returns the value's string form.
 */
namespace OBVITIX.Util {
	using Microsoft.VisualBasic;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Reflection;
	using OBVITIX.Exceptions;
	using OBVITIX.FieldProperties;
	using System.Security.Cryptography;
	using System.Text;

	public class Util {
		public static string MD5(string s) {

			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

			byte[] array = md5.ComputeHash(Encoding.UTF8.GetBytes(s));

			StringBuilder sb = new StringBuilder();

			foreach (byte b in array) {
				// Each byte becomes two lowercase hex digits, so 0x0A gives "0a" and an MD5 result
				// is 32 characters.
				sb.Append(b.ToString("x2"));
			}

			return sb.ToString();
		}
		public static string SHA1(string s) {

			SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();

			byte[] array = sha1.ComputeHash(Encoding.UTF8.GetBytes(s));

			StringBuilder sb = new StringBuilder();

			foreach (byte b in array) {
				// Same hex encoding as MD5, giving 40 characters for the 20-byte SHA-1 result.
				sb.Append(b.ToString("x2"));
			}

			return sb.ToString();
		}

		public static CultureInfo USCulture() {
			return CultureInfo.GetCultureInfo("en-US");
		}

		public static CultureInfo JPCulture() {
			return CultureInfo.GetCultureInfo("ja-JP");
		}

		public static ArrayList ConcatArrayList(ArrayList list1, ArrayList list2) {
			// The clone is shallow: list1 is left unchanged, but the new list shares its items.
			ArrayList list = (ArrayList)list1.Clone();
			list.AddRange(list2);
			return list;
		}

		public static List<T> ConcatList<T>(List<T> list1, List<T> list2) {
			List<T> list = new List<T>(list1);
			list.AddRange(list2);
			return list;
		}

		public static byte[] ConcatByteArray(byte[] array1, byte[] array2) {
			// array1 comes first, so {1,2} and {3} give {1,2,3}.
			List<byte> list = new List<byte>(array1);
			list.AddRange(array2);
			return list.ToArray();
		}

		#region Convert, Fix

		public static object FixValue(object element, System.Type t) {

			Type basetype = t;

			bool isnullable = IsNullable(t);

			// int? is treated as int from here on, so nullable targets convert like their
			// underlying type.
			if (isnullable) basetype = t.GetGenericArguments()[0];

			// 変換のメインのロジック
			if (element == null) return null;

			if (basetype == typeof(System.String)) {
				return element.ToString();
			}
			if (basetype == typeof(System.Int32)) {
				return NumberUtil.IntValue(element);
			}
			if (basetype == typeof(System.Byte)) {
				return NumberUtil.ByteValue(element);
			}
			else if (basetype == typeof(System.Int16)) {
				return NumberUtil.ShortValue(element);
			}	
			else if (basetype== typeof(System.Int64)) {
				return NumberUtil.LongValue(element);
			}
			else if (basetype == typeof(System.Boolean)) {
				return NumberUtil.BoolValue(element);
			}
			else if (basetype == typeof(System.DateTime)) {
				return DateUtil.DateValue(element);
			}
			else if (basetype == typeof(System.Decimal)) {
				return NumberUtil.DecimalValue(element);
			}
			else if (basetype == typeof(System.Single)) {
				return NumberUtil.FloatValue(element);
			}
			else if (basetype == typeof(System.Double)) {
				return NumberUtil.DoubleValue(element);
			}
			else if (basetype == typeof(System.Type)) {
				return GetType(element.ToString());
			} else if (t.IsEnum) {
				return element;
			} else if (t.IsPrimitive || t.IsValueType) {
				return element;
			}
			else return element.ToString();
		}

		private static bool IsNullable(Type type) {
			if (type.IsGenericType) {
				if (type.GetGenericTypeDefinition() == typeof(Nullable<>)) return true;
			}
			return false;
		}

		private static Type GetType(string typeName) {
		
			// Without an assembly-qualified name, Type.GetType searches only the calling assembly
			// and mscorlib. Every loaded assembly is then tried, the first match wins, and the
			// result is null if none matches.
			Type t = System.Type.GetType(typeName);
			if (t == null) {
				AppDomain appDomain = AppDomain.CurrentDomain;
				Assembly[] asms = appDomain.GetAssemblies();
				for (int i = 0; i < asms.Length; i++) {
					t = asms[i].GetType(typeName);
					if (t != null) break;
				}
			}
			return t;
		}


		#endregion


		#region IEnumerator To Object

		public static List<T> toList<T>(object o) {
			IEnumerable e = o as IEnumerable;
			List<T> lst = new List<T>();
			foreach (object item in e) {
				// Each item is cast directly, so a boxed int read as long throws
				// InvalidCastException, and an o that is null or not enumerable fails at the
				// foreach.
				lst.Add((T) item);
			}
			return lst;
		}


		public static List<T> toList<T>(IEnumerable e) {
			List<T> lst = new List<T>();
			foreach (object item in e) {
				lst.Add((T)item);
			}
			return lst;
		}

		public static object[] toObjectArray(IEnumerable e) {
			List<object> l = new List<object>();

			foreach (object o in e) {
				l.Add(o);
			}
			return l.ToArray();
		}

		public static object[] toObjectArray(object o) {
			// Only null is turned into an empty array.
			if (o == null) return new object[0];

			IEnumerable ie = o as IEnumerable;
			return Util.toObjectArray(ie);
		}

		#endregion
	}
}
