using System;
using OBVITIX.Util;

namespace OBVITIX.FieldProperties
{
	/// <summary>
	/// OFWが提供するフィールドプロパティのベースクラスです。
	/// </summary>
	[Serializable]
	public abstract class FieldPropertiesBase
	{
	}
}
