/*
 * Field property for date-time fields. It has a display format (by default "yyyy/MM/dd HH:mm:ss"),
 * a relative-date flag and minimum and maximum bounds. The constructors pass fixed type settings
 * to the base setup, and the copy constructor keeps Format and AllowRelative only when the source
 * is also a DateFieldProperty; Clone uses it. The default value is stored as a parsed date or as
 * null, and both its display text and MaxLength come from Format.
 */
namespace OBVITIX.FieldProperties {
    using System;
	using OBVITIX.Util;

	[Serializable]
	public class DateFieldProperty : FieldProperty {

		public bool AllowRelative = false;
		public DateTime MinValue = DateTime.MinValue;
		public DateTime MaxValue = DateTime.MaxValue;

		// デフォルトコンストラクタ
		public DateFieldProperty() {
			FieldType = typeof(System.DateTime);
			setup("datetime", "", "", "", 16, 23, 3, false, 0, false);
			Format = "yyyy/MM/dd HH:mm:ss";
			AllowRelative = false;
		}

		public DateFieldProperty(
			string entityName, 
			string fieldName, 
			string displayName
		) {
			FieldType = typeof(System.DateTime);
			setup("datetime", entityName, fieldName, displayName, 16, 23, 3, false, 0, false);
			Format = "yyyy/MM/dd HH:mm:ss";
			AllowRelative = false;
		}

		public DateFieldProperty(FieldProperty p) : base(p) {
			FieldType = typeof(System.DateTime);
			// The exact type is compared, so a source of any other class, subclasses included,
			// takes the else branch and gets the default format.
			if (p.GetType() == this.GetType()) {
				this.Format = ((DateFieldProperty)p).Format;
				this.AllowRelative = ((DateFieldProperty)p).AllowRelative;
			} else {
				Format = "yyyy/MM/dd HH:mm:ss";
				AllowRelative = false;
			}
		}

		public override int MaxLength {
			// The length follows the format, so the default "yyyy/MM/dd HH:mm:ss" gives 19.
			get { return this.Format.Length; }
		}

		public override string DefaultValueDisplay() {
			return DateUtil.Format(DefaultValue, this.Format);
		}

		public override object DefaultValue {
			get { return this.mDefaultValue; }
			set {
				if (value == null) {
					mDefaultValue = null;
				} else {
					string s = value.ToString();
					// A null value and a value whose text is empty both clear the default, so ""
					// means no default and never reaches date parsing.
					if (s == "") {
						mDefaultValue = null;
					} else {
						mDefaultValue = DateUtil.DateValue(value);
					}
				}
			}
		}

		public override object Clone() {
			return new DateFieldProperty(this);
		}

		/// <summary>
		/// Requested sizes are ignored, and the values given to setup stay in force.
		/// </summary>
		public override void setSize(int length, int precision, int scale) {
		}
	}
}
