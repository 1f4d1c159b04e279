using System.Resources;

namespace OBVITIX.Reporting
{
    /// <summary>
    /// Reportの基底クラスです。<br/>
    /// Reportの処理は、Create、Save、SaveAsの３段階になっています。<br/>
    /// サブクラスでは次のメソッドをオーバーライドします。<br/>
    /// Create：Reportの内容の生成<br/>
    /// Save：Reportを保存します。<br/>
    /// SaveAs：Reportを指定のファイル名で保存します。
    /// </summary>
    public abstract class AbstractReport
    {
        /// <summary>
        /// Reportの内容を生成します。
        /// </summary>
        public abstract void Create();
        /// <summary>
        /// Reportを保存します。
        /// </summary>
        public abstract void Save();
        /// <summary>
        /// Reportを指定したファイル名で保存します。
        /// </summary>
        /// <param name="filename">保存するファイル名</param>
        public abstract void SaveAs(string filename);
    }
}
