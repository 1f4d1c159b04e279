using System;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Security.Permissions;


namespace OBVITIX.Web.Controls {
    /// <summary>
    /// <see cref="OBVITIX.Web.Controls.StyleSheetManager"/>のプロキシコントロール
    /// </summary>
    /// <remarks>
    /// このコントロールを利用することにより、ネストしたMasterPageからスタイルシートを登録できるようになります。<br />
    /// <b>※Caution!!</b><br />
    /// MasterPage及びMasterPage内に配置されているContentPlaceHolderにはこのコントロールを配置してはいけません。<br />
    /// 必ずContentPlaceHolderの内部に配置するようにしてください。<br />
    /// MasterPageを入れ子にしている場合は、入れ子になったMasterPageではContentPlaceHolderの外に配置するように運用してください。<br />
    /// </remarks>
    /// <example>
    /// <code lang="cs">
    /// using System;
    /// using System.Collections;
    /// using System.Configuration;
    /// using System.Data;
    /// using System.Linq;
    /// using System.Web;
    /// using System.Web.Security;
    /// using System.Web.UI;
    /// using System.Web.UI.HtmlControls;
    /// using System.Web.UI.WebControls;
    /// using System.Web.UI.WebControls.WebParts;
    /// using System.Xml.Linq;
    /// 
    /// public partial class _Master_Master : System.Web.UI.MasterPage {
    ///    /* 略 */
    /// }
    /// </code>
    /// ContentPlaceHolderの中に、このコントロールを配置します。
    /// <code lang="html">
    /// &lt;%@ Master Language="C#" CodeFile="Master.master.cs" Inherits="_Master_Master" %&gt;&lt;!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Transitional//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"&gt;
    /// &lt;html xmlns="http://www.w3.org/1999/xhtml"&gt;
    /// &lt;head id="Head1" runat="server"&gt;
    ///    &lt;title&gt;&lt;/title&gt;
    ///    &lt;asp:ContentPlaceHolder ID="head" runat="server"&gt;
    ///        &lt;obvitix:stylesheetmanagerproxy id="StyleSheetManagerProxy2" runat="server"&gt;
    ///            &lt;stylesheets&gt;
    ///                &lt;obvitix:stylesheetreference path="~/css/Master.css" /&gt;
    ///            &lt;/stylesheets&gt;
    ///        &lt;/obvitix:stylesheetmanagerproxy&gt;
    ///    &lt;/asp:ContentPlaceHolder&gt;
    /// &lt;/head&gt;
    /// &lt;body&gt;
    ///    &lt;form id="form1" runat="server"&gt;
    ///      &lt;asp:ContentPlaceHolder id="body" runat="server"&gt;
    ///        /* 略 */
    /// </code>
    /// </example>
    [
   ParseChildren(true),
   PersistChildren(false),
   NonVisualControl,
   DefaultProperty("Scripts"),
   AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
   AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
   ]
    public class StyleSheetManagerProxy : Control {

        #region Members

        /// <summary>
        /// Created on first access; these entries reach the page only through the manager's
        /// RenderControl, because the proxy writes no output itself.
        /// </summary>
        private StyleSheetReferenceCollection _styleSheets;

        #endregion

        #region Constructors
        #endregion

        #region Properties

        /// <summary>参照するスタイルシートの定義集合を表す <see cref="StyleSheetReferenceCollection"/> オブジェクトを取得します。</summary>
        [
        Category("Behavior"),
        DefaultValue((string)null),
        PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty),
        MergableProperty(false)
        ]
        public StyleSheetReferenceCollection StyleSheets {
            get {
                if (_styleSheets == null) {
                    _styleSheets = new StyleSheetReferenceCollection();
                }
                return _styleSheets;
            }
        }

        private StyleSheetManager _manager;
        /// <summary>
        /// Resolved once and cached. It throws when the control has no page yet or when no manager
        /// has put itself in Page.Items, so the manager's OnInit must run before this proxy's.
        /// </summary>
        private StyleSheetManager Manager {
            get {
                if (_manager == null) {
                    Page page = this.Page;
                    if (page == null) {
                        throw new Exception("!no page");
                    }
                    _manager = StyleSheetManager.GetCurrent(this.Page);
                    if (_manager == null) {
                        throw new Exception("!no manager");
                    }
                }
                return _manager;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Initイベントを発生させます。
        /// </summary>
        /// <param name="e">イベントデータ、<see cref="EventArgs"/></param>
        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            if (!this.DesignMode) {
                // Skipped in design mode, where no manager is registered and the lookup would
                // throw.
                this.Manager.RegisterProxy(this);
            }
        }


        #endregion

        #region Methods
        #endregion
    }
}
