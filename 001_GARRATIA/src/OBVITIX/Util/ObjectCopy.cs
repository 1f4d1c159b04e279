using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Reflection;

namespace OBVITIX.Util
{
	/// <summary>
	/// オブジェクトの複写を行うクラスです。
	/// </summary>
	public class ObjectCopy
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ObjectCopy()
		{
		}

		/// <summary>
		/// シャローコピー（浅いコピー）
		/// </summary>
		/// <param name="src">複写元オブジェクト</param>
		/// <param name="dst">複写先オブジェクト</param>
		/// <remarks>
		/// フィールド（メンバー変数）ごとにコピーを行います。
		/// 同名のフィールドが存在しなかった場合は、コピーしません。
		/// </remarks>
		public void ShallowCopy(object src, object dst)
		{
			// 複写元オブジェクト型
			Type srcType = src.GetType();
			// 複写先オブジェクト型
			Type dstType = dst.GetType();

			// 複写元オブジェクトフィールド情報
			FieldInfo[] src_fields = srcType.GetFields();
			// 複写元オブジェクトフィールドごとコピーを行う
			for (int i = 0; i < src_fields.Length; ++i)
			{
				// コピーするフィールド
				FieldInfo srcField = src_fields[i];

				// フィールド値取出し
				object value = srcField.GetValue(src);

				// 同名のフィールドを取得する。（コピー先）
				FieldInfo dstField = dstType.GetField(srcField.Name);
				// Only public fields are read and matched by name. Source fields with no public
				// field of the same name on dst are skipped. If the types differ, SetValue throws.
				if (dstField != null)
				{
					// 値を設定する。
					dstField.SetValue(dst, value);
				}
			}
		}

		/// <summary>
		/// ディープコピー（深いコピー）
		/// </summary>
		/// <param name="source">複写元オブジェクト</param>
		/// <returns>複写先オブジェクト</returns>
		/// <remarks>
		/// オブジェクトのメモリ領域の確保からコピーを行います。
		/// </remarks>
		public object DeepCopy(object source)
		{
			object obj = null;

			using (MemoryStream memStream = new MemoryStream())
			{
				BinaryFormatter binFormatter = new BinaryFormatter();
				binFormatter.Serialize(memStream, source);
				// Rewind to the start so Deserialize reads the bytes that Serialize just wrote.
				memStream.Position = 0;
				obj = binFormatter.Deserialize(memStream);
			}

			return obj;
		}
	}
}
