/*
 * Field property for boolean fields. Every default value written is normalized to a bool, it is
 * displayed as "true" or "false", and the maximum input length is fixed at 1.
 */
namespace OBVITIX.FieldProperties {
	using System;
	using OBVITIX.Util;

	[Serializable]
	public class BoolFieldProperty : FieldProperty {

		// デフォルトコンストラクタ
		public BoolFieldProperty() {
			FieldType = typeof(System.Boolean);
		}

		public BoolFieldProperty(FieldProperty p) : base(p) {
			FieldType = typeof(System.Boolean);
			if (p.GetType() == this.GetType()) {
				// BoolFieldProperty固有の特性があれば反映する
			} 
		}

		public override string DefaultValueDisplay() {
			return NumberUtil.FormatBool(NumberUtil.BoolValue(DefaultValue), "true", "false");
		}

		public override int MaxLength {
			get { return 1; }
		}

		public override object DefaultValue {
			get { return this.mDefaultValue; }
			set {
				// Any assigned value is converted through NumberUtil.BoolValue, so the getter
				// returns that result and not the raw input.
				mDefaultValue = NumberUtil.BoolValue(value);
			}
		}

		public override object Clone() {
			// Clone goes through the copy constructor, which sets FieldType back to Boolean.
			return new BoolFieldProperty(this);
		}
	}
}
