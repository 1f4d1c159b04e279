namespace OBVITIX.Forms.Filters
{
    /// <summary>
    /// デフォルトの値フィルタ実装
    /// 特に変換は行わない
    /// </summary>
    public class DefaultFilter : Filter
    {
        #region メソッド

        /// <summary>
        /// DefaultFilterのフィルタ実施
        /// そのまま返す
        /// </summary>
        /// <param name="o">値</param>
        /// <returns>値</returns>
        public override object FilterValue(object o)
        {
            // Returns the same reference unchanged, null included; no copy or conversion is made.
            return o;
        }

        #endregion

        #region コンストラクタ

        public DefaultFilter()
            : base()
        {
        }

        #endregion
    }
}
