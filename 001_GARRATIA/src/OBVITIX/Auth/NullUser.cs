/*
 * A fixed IUser whose Id and Name always read "nulluser" and ignore writes; it also reports its
 * runtime type's full name through two XML attributes, "__type" and "__TypeName".
 */
namespace OBVITIX.Auth {
	using OBVITIX.Util;
	using OBVITIX.Models;
	using System.Xml.Serialization;

	/// <summary>
	/// Authenticateが失敗した時に返却するIUserの実装
	/// </summary>
	public class NullUser :IUser, ITypedSerializable {
		public NullUser() {}

		#region ITypedSerializable メンバ

		[XmlAttribute(AttributeName="__type")]
		public string TypeName {
			get { return this.GetType().FullName; }
			// The empty setter keeps the property read/write, which XmlSerializer needs in order
			// to write it, and any value read back in is dropped.
			set { }
		}

		#endregion

		#region IUser メンバ

		public string Id {
			get { return "nulluser"; }
			set { }
		}

		public string Name {
			get { return "nulluser"; }
			set { }
		}

		#endregion


		#region ITypedSerializable メンバ


		[XmlAttribute]
		public string __TypeName {
			get { return this.GetType().FullName; }
			set { }
		}

		#endregion
	}
}
