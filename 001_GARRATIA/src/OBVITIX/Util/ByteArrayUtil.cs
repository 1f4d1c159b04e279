using System;
using System.Text;

namespace OBVITIX.Util
{
	/// <summary>
	/// A utility class for byte arrays.
	/// </summary>
	public class ByteArrayUtil
	{
		#region Unloading

		/// <summary>
		/// Copies length bytes starting at start. start + length must not exceed input.Length, or
		/// the indexer throws IndexOutOfRangeException. A zero length returns an empty array.
		/// </summary>
		public static byte[] Slice(byte[] input, int start, int length)
		{
			byte[] result = new byte[length];
			for (int i = 0; i < length; i++)
			{
				result[i] = input[start+i];
			}
			return result;
		}

		public static byte[] Concat(byte[] array1, byte[] array2)
		{
			System.Collections.Generic.List<byte> resultList = new System.Collections.Generic.List<byte>(array1);
			resultList.AddRange(array2);
			return resultList.ToArray();
		}

		/// <summary>
		/// Compares the lengths first, then stops at the first byte that differs. Two empty arrays
		/// are equal, and a null argument throws.
		/// </summary>
		public static bool Equals(byte[] array1, byte[] array2)
		{
			if (array1.Length != array2.Length)
			{
				return false;
			}
			int length = array1.Length;
			bool result = true;
			for (int i = 0; i < length; i++)
			{
				if (array1[i] != array2[i])
				{
					result = false;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// 16進数に変換する
		/// </summary>
		/// <param name="input">入力値</param>
		/// <returns>戻り値</returns>

		public static string ToHexString(byte[] input)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in input)
			{
				// "x2" gives two lowercase digits per byte, e.g. {0x0A, 0xFF} -> "0aff", so the
				// output is twice as long as the input.
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// 16進数から変換する。
		/// </summary>
		/// <param name="input">入力値</param>
		/// <returns>戻り値</returns>
		public static byte[] FromHexString(string input)
		{
			// Each byte comes from a pair of characters, so an odd trailing character is ignored
			// ("abc" gives one byte, from "ab"). A pair that is not hex makes Convert.ToByte throw
			// FormatException.
			byte[] result = new byte[input.Length / 2];
			for (int i = 0; i < result.Length; i++)
			{
				string b = input.Substring(i * 2, 2);
				result[i] = Convert.ToByte(b, 16);
			}
			return result;
		}

		/// <summary>
		/// base64文字列に変換する
		/// </summary>
		/// <param name="input">入力値</param>
		/// <returns>戻り値</returns>
		public static string ToBase64String(byte[] input)
		{
			return Convert.ToBase64String(input);
		}

		/// <summary>
		/// base64形式から変換する
		/// </summary>
		/// <param name="input">入力値</param>
		/// <returns>戻り値</returns>
		public static byte[] FromBase64String(string input)
		{
			return Convert.FromBase64String(input);
		}

		/// <summary>
		/// utf8に変換
		/// </summary>
		/// <param name="s">文字列</param>
		/// <returns>バイト配列</returns>
		public static byte[] FromString(string s)
		{
			// The default UTF8Encoding replaces invalid surrogates instead of throwing.
			UTF8Encoding utf8 = new UTF8Encoding();
			return utf8.GetBytes(s);
		}

		/// <summary>
		/// 指定エンコードに変換
		/// </summary>
		/// <param name="s">文字列</param>
		/// <param name="enc">エンコード</param>
		/// <returns>バイト配列</returns>
		public static byte[] FromString(string s,Encoding enc)
		{
			return enc.GetBytes(s);
		}

		/// <summary>
		/// utf8から変換する
		/// </summary>
		/// <param name="bytes">バイト配列</param>
		/// <returns>文字列</returns>
		public static string ToString(byte[] bytes)
		{
			UTF8Encoding utf8 = new UTF8Encoding();
			return utf8.GetString(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// 指定エンコードから変換する
		/// </summary>
		/// <param name="bytes">バイト配列</param>
		/// <param name="enc">エンコード</param>
		/// <returns>文字列</returns>
		public static string ToString(byte[] bytes, Encoding enc)
		{
			return enc.GetString(bytes, 0, bytes.Length);
		}
		#endregion
	}
}
