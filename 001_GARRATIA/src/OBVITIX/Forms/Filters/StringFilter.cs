/*
 * Turns any value into a string with a chosen StringUtil.NormalizeMode and, unless disabled, cuts
 * it to a maximum length. The constructors differ only in where the length comes from (an explicit
 * number, 50 by default, or a FieldProperty's Length) and in whether the mode and truncation flag
 * are given. Omitted settings default to NormalizeMode.Default with truncation on.
 */
using System.Windows.Forms;
using OBVITIX.Util;

namespace OBVITIX.Forms.Filters
{
    public class StringFilter : Filter
    {
        private StringUtil.NormalizeMode normalizeMode;
        private int length;
        private bool truncateOnExceed;
        public StringFilter()
        {
            this.length = 50;
            this.truncateOnExceed = true;
            this.normalizeMode = StringUtil.NormalizeMode.Default;
        }
        public StringFilter(int length)
        {
            this.length = length;
            this.truncateOnExceed = true;
            this.normalizeMode = StringUtil.NormalizeMode.Default;
        }
        public StringFilter(int length, StringUtil.NormalizeMode normalizeMode)
        {
            this.length = length;
            this.truncateOnExceed = true;
            this.normalizeMode = normalizeMode;
        }
        public StringFilter(int length, StringUtil.NormalizeMode normalizeMode,bool truncateOnExceed)
        {
            this.length = length;
            this.truncateOnExceed = truncateOnExceed;
            this.normalizeMode = normalizeMode;
        }

        public StringFilter(FieldProperties.FieldProperty property)
        {
            // The length is read once here, so later changes to the property's Length do not
            // affect this filter.
            this.length = property.Length;
            this.truncateOnExceed = true;
            this.normalizeMode = StringUtil.NormalizeMode.Default;
        }
        public StringFilter(FieldProperties.FieldProperty property, StringUtil.NormalizeMode normalizeMode)
        {
            this.length = property.Length;
            this.truncateOnExceed = true;
            this.normalizeMode = normalizeMode;
        }
        public StringFilter(FieldProperties.FieldProperty property, StringUtil.NormalizeMode normalizeMode, bool truncateOnExceed)
        {
            this.length = property.Length;
            this.truncateOnExceed = truncateOnExceed;
            this.normalizeMode = normalizeMode;
        }

        public override object FilterValue(object o)
        {
            // Null becomes an empty string without normalization or truncation.
            if (o == null) return "";
            string result = StringUtil.NormalizeString(o.ToString(), normalizeMode);
            // Truncation runs after normalization, so the limit counts characters of the
            // normalized text, not of the input.
            if (truncateOnExceed)
            {
                result = StringUtil.Left(result, this.length);
            }
            return result;
        }
    }
}
