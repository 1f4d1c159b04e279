namespace OBVITIX.Forms.Filters
{
    /// <summary>
    /// FilterValue takes and returns an untyped object, so each subclass decides what input it
    /// accepts.
    /// </summary>
    public abstract class Filter
    {
        protected Filter()
        { }

        /// <summary>
        /// フィルタを実行します。
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public abstract object FilterValue(object o);
    }
}
