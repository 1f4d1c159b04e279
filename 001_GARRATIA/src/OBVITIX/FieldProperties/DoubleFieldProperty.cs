/*
 * Describes a double-valued field: its type, its setup values, its range bounds and its display
 * length. Both constructors call setup with fixed arguments and open the range to the full double
 * span. The copy constructor and Clone carry the bounds across, and DefaultValue converts assigned
 * values through NumberUtil.
 */
using System;
using OBVITIX.Util;

namespace OBVITIX.FieldProperties
{
    [Serializable()]
    public class DoubleFieldProperty : FieldProperty
    {
        /// <summary>
        /// 最大値
        /// </summary>
        public double MaxValue;

        /// <summary>
        /// 最小値
        /// </summary>
        public double MinValue;

        public DoubleFieldProperty()
        {
            this.FieldType = typeof(double);

            this.setup("float", "", "", "", 8, 15, 0, false, 0, false);
            this.MaxValue = double.MaxValue;
            this.MinValue = double.MinValue;
        }

        public DoubleFieldProperty(string entityName, string fieldName, string displayName)
        {
            this.FieldType = typeof(double);

            this.setup("float", entityName, fieldName, displayName, 8, 15, 0, false, 0, false);
            this.MaxValue = double.MaxValue;
            this.MinValue = double.MinValue;
        }

        /// <summary>
        /// Bounds are copied only when p is exactly this type; otherwise MaxValue and MinValue keep
        /// the double default of 0.
        /// </summary>
        public DoubleFieldProperty(FieldProperty p) : base(p)
        {
            this.FieldType = typeof(double);
            if(p.GetType() == this.GetType()) {
                this.MaxValue = ((DoubleFieldProperty)p).MaxValue;
                this.MinValue = ((DoubleFieldProperty)p).MinValue;
            }
        }

        // 最大長
        public override int MaxLength
        {
            get
            {
                int length = this.Precision;
                length += (length - 1) / 3;
                length += 1; // decimal point
                length += 1; // sign posion
                return length;
            }
        }

        public override string DefaultValueDisplay()
        {
            return NumberUtil.Format(this.DefaultValue, "#");
        }

        public override object DefaultValue
        {
            get { return this.mDefaultValue;}
            // Values are converted to double? by NumberUtil.Value, so the stored default is a
            // nullable double.
            set { this.mDefaultValue = NumberUtil.Value<double?>(value);}
        }

        public override object Clone()
        {
            // Goes through the copy constructor, so the bounds are preserved.
            return new DoubleFieldProperty(this);
        }
    }
}
