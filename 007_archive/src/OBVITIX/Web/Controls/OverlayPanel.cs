using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace OBVITIX.Web.Controls {
	///	<summary>
	///	ポップアップアイテムを表示するComposite Customコントロールです
	///	<para><i>ポップアッ</i>プ可能なパネルコントロールです。</para>
	///	</summary>
	/// <example>
	/// <para><b>PopupPanelを登録する</b>
	/// <code lang="html">
	/// &lt;<%@ Register Assembly="GARRATIA.Web" Namespace="OBVITIX.Web.Controls" TagPrefix="asp" %&gt;
	/// </code>
	/// </para>
	///
	/// <para><b>＜MasterPageの編集＞</b>
	/// <code lang="html">
	/// &lt;body&gt;
	///	&lt;form id="form1" runat="server"&gt;
	///		&lt;asp:ScriptManager ID="ScriptManager1" runat="server"&gt;
	///		&lt;/asp:ScriptManager&gt;
	/// </code>
	/// </para>
	/// <para><b>＜ページの編集＞</b></para>
	/// <para><b><i>・PopupPanelを配置する。</i></b>
	/// <code lang="html">
	/// &lt;asp:Panel ID="sampledivPanel" runat="server"&gt;
	///		<b>&lt;asp:PopupPanel ID="editPanel" JsClassName="OBVITIX.PopupPanelSample1" runat="server"&gt;&lt;/asp:PopupPanel&gt;</b>
	///	&lt;/asp:Panel&gt;
	/// </code>
	/// </para>
	///
	/// <para><b><i>・トリガーボタンを配置する</i></b>
	///	<code lang="html">
	///	&lt;asp:Button ID="editButton" runat="server" Text="PopupPanel" /&gt;
	/// </code>
	/// <code >
	/// <para><b><i>・Pageイベントを記述する</i></b>
	///	protected void Page_Load(object sender, EventArgs e) {
	///		
	///		// Panelのパラメータを設定する
	///		this.editPanel.JsClassName = "OBVITIX.ComboPanelSample2";
	///		this.editPanel.Underlay = "shadow";
	///		
	/// 	// OFWJS.widgetの入っているパスを記述します
	///		ClientScript.RegisterClientScriptInclude("WidgetPath", "WidgetPath/widget.js");
	///}
	/// </para>
	///	</code>
	///	</example> 
	/// <example>
	/// <para><b>patternViewer</b></para>
	/// <code lang="js">
	/// OBVITIX.PopupPanelSample1 = function(targetElem, controlId ,config ) {
	///	OBVITIX.PopupPanelSample1.superclass.constructor.call(this, targetElem, controlId ,config );
	///};
	///
	///YAHOO.lang.extend( OBVITIX.PopupPanelSample1, OBVITIX.widget.PopupPanel ) ;
	///YAHOO.lang.augmentObject(OBVITIX.PopupPanelSample1.prototype, {
	///	
	///	// PopupPanelのプロパティがWidgetに渡されます。
	///	initializer: function() {
	///		OBVITIX.PopupPanelSample1.superclass.initializer.call(this) ;
	///		// パラメータをm_parameterに保存しています。
	///		var params = this.get("parameters") ;
	///	},
	///	
	///	initDomReady: function() {
	///		OBVITIX.PopupPanelSample1.superclass.initDomReady.call(this) ;
	///		// button1のイベントを設定します。
	///		var ele = YAHOO.util.Dom.get('button1');
	///		YAHOO.util.Event.addListener(ele ,"click" ,this.OnButton1Click ,this, true);
	///	},
	///	
	///	OnButton1Click:function(e){
	///		// ポップアップウィンドウをクローズします。
	///		this.SetReturnValue("red") ;
	///		YAHOO.util.Dom.setStyle( "editPanel" ,"display","none");
	///	},
	///	
	///	OnClosed:function(){
	///		var param=this.get("parameters") ; // ...(2)
	///		var returnValue = param.returnValue ;
	///		var frm = document.getElementById("form1");
	///		frm.color.value = returnValue ; // ...(1)
	///		frm.submit() ;
	///	}
	///}) ;
	/// </code>
	/// </example>
    public class OverlayPanel : System.Web.UI.UserControl {

		/// <summary>
		/// Protected so PopupPanel's constructor can set its own defaults.
		/// </summary>
		protected string _jsClassName;

		/// <summary>
		///	Widgetのクラス名を取得、設定します。
		/// <para>
		/// 取得、設定する値は string です
		/// </para>
		/// </summary>
		public string JsClassName {
            get { return _jsClassName; }
            set { _jsClassName = value; }
        }

		protected bool _constraintViewport;
		/// <summary>
		///	画面の外にはみ出さない場合trueを設定します。
		/// </summary>
		public bool ConstraintViewport {
			get { return _constraintViewport;}
			set { _constraintViewport = value;}
		}

		protected bool _fixedCenter;
		/// <summary>
		///	画面をスクロールしてもMODALウィンドウが画面に固定される場合、trueを設定します。
		/// </summary>
		public bool FixedCenter {
			get { return _fixedCenter;}
			set { _fixedCenter = value;}
		}
		/// <summary>
		///	インスタンスを生成します
		///	<para>
		/// コンストラクタです。初期化に使用します。
		/// </para>
		/// </summary>
		public OverlayPanel() {
			// Written into the startup script unquoted, so this must be the name of a client-side
			// constructor that is defined by the time the script runs.
			_jsClassName = "VALVOLIA.widget.PopupPanel";
		}

		/// <summary>
		/// Needs a child named "BasePanel" in the user control's markup. Without it FindControl
		/// returns null and the CssClass assignment throws.
		/// </summary>
		protected override void CreateChildControls() {
			Panel basePanel = (Panel)FindControl("BasePanel");
			basePanel.CssClass = "overlaypanel";

			base.CreateChildControls();
		}

        protected override void OnPreRender(EventArgs e) {

			// Its ClientID is the element $get hands to the widget, so it must be the same panel
			// CreateChildControls styled.
			Panel contentPanel = (Panel)FindControl("BasePanel");

			// Braces are doubled because of string.Format. Booleans go out as lowercase JavaScript
			// literals. With ClientID "ctl00_edit", the script starts "var ctl00_edit = $create(
			// VALVOLIA.widget.PopupPanel , { controlId :"ctl00_edit" ...".
			string cscript =
				@"var {0} = $create( {1} , {{ controlId :""{2}"" ,config : {{ constraintoviewport : {3},fixedcenter   : {4}  }}   }},  null, null, $get(""{5}""));";

			string script = string.Format(cscript,
				this.ClientID,
				this._jsClassName,
				this.ClientID,
				_constraintViewport ? "true" : "false",
				_fixedCenter ? "true" : "false",
				contentPanel.ClientID
				);
			// The key is the runtime type plus ClientID, and a second registration under the same
			// key is ignored. A subclass that registers before calling this method keeps its own
			// script.
			this.Page.ClientScript.RegisterStartupScript(GetType(), this.ClientID, script, true);
            base.OnPreRender(e);
        }

		/// <summary>
		/// One init script per control, keyed by ClientID plus "_init"; later calls with the same
		/// key in the request are ignored. It is emitted as a script block, which renders ahead of
		/// startup scripts, so it runs before the $create call.
		/// </summary>
		public virtual void AddInitScript(string script) {
			ScriptManager.RegisterClientScriptBlock(
				this.Page, //現在のページのPageオブジェクトを指定する
				this.Page.GetType(),
				this.ClientID + "_init",
				script ,
				true);
		}

	}

	///	<summary>
	///	ポップアップアイテムを表示するComposite Customコントロールです
	///	<para><i>ポップアッ</i>プ可能なパネルコントロールです。</para>
	///	</summary>
	/// <example>
	/// <para><b>PopupPanelを登録する</b>
	/// <code lang="html">
	/// &lt;<%@ Register Assembly="GARRATIA.Web" Namespace="OBVITIX.Web.Controls" TagPrefix="asp" %&gt;
	/// </code>
	/// </para>
	///
	/// <para><b>＜MasterPageの編集＞</b>
	/// <code lang="html">
	/// &lt;body&gt;
	///	&lt;form id="form1" runat="server"&gt;
	///		&lt;asp:ScriptManager ID="ScriptManager1" runat="server"&gt;
	///		&lt;/asp:ScriptManager&gt;
	/// </code>
	/// </para>
	/// <para><b>＜ページの編集＞</b></para>
	/// <para><b><i>・PopupPanelを配置する。</i></b>
	/// <code lang="html">
	/// &lt;asp:Panel ID="sampledivPanel" runat="server"&gt;
	///		<b>&lt;asp:PopupPanel ID="editPanel" JsClassName="OBVITIX.PopupPanelSample1" runat="server"&gt;&lt;/asp:PopupPanel&gt;</b>
	///	&lt;/asp:Panel&gt;
	/// </code>
	/// </para>
	///
	/// <para><b><i>・トリガーボタンを配置する</i></b>
	///	<code lang="html">
	///	&lt;asp:Button ID="editButton" runat="server" Text="PopupPanel" /&gt;
	/// </code>
	/// <code >
	/// <para><b><i>・Pageイベントを記述する</i></b>
	///	protected void Page_Load(object sender, EventArgs e) {
	///		
	///		// Panelのパラメータを設定する
	///		this.editPanel.JsClassName = "OBVITIX.ComboPanelSample2";
	///		this.editPanel.Underlay = "shadow";
	///		
	/// 	// OFWJS.widgetの入っているパスを記述します
	///		ClientScript.RegisterClientScriptInclude("WidgetPath", "WidgetPath/widget.js");
	///}
	/// </para>
	///	</code>
	///	</example> 
	/// <example>
	/// <para><b>patternViewer</b></para>
	/// <code lang="js">
	/// OBVITIX.PopupPanelSample1 = function(targetElem, controlId ,config ) {
	///	OBVITIX.PopupPanelSample1.superclass.constructor.call(this, targetElem, controlId ,config );
	///};
	///
	///YAHOO.lang.extend( OBVITIX.PopupPanelSample1, OBVITIX.widget.PopupPanel ) ;
	///YAHOO.lang.augmentObject(OBVITIX.PopupPanelSample1.prototype, {
	///	
	///	// PopupPanelのプロパティがWidgetに渡されます。
	///	initializer: function() {
	///		OBVITIX.PopupPanelSample1.superclass.initializer.call(this) ;
	///		// パラメータをm_parameterに保存しています。
	///		var params = this.get("parameters") ;
	///	},
	///	
	///	initDomReady: function() {
	///		OBVITIX.PopupPanelSample1.superclass.initDomReady.call(this) ;
	///		// button1のイベントを設定します。
	///		var ele = YAHOO.util.Dom.get('button1');
	///		YAHOO.util.Event.addListener(ele ,"click" ,this.OnButton1Click ,this, true);
	///	},
	///	
	///	OnButton1Click:function(e){
	///		// ポップアップウィンドウをクローズします。
	///		this.SetReturnValue("red") ;
	///		YAHOO.util.Dom.setStyle( "editPanel" ,"display","none");
	///	},
	///	
	///	OnClosed:function(){
	///		var param=this.get("parameters") ; // ...(2)
	///		var returnValue = param.returnValue ;
	///		var frm = document.getElementById("form1");
	///		frm.color.value = returnValue ; // ...(1)
	///		frm.submit() ;
	///	}
	///}) ;
	/// </code>
	/// </example>
	public class PopupPanel : OverlayPanel {

		private string _helpUrl ;
		/// <summary>
		///	表示するヘルプURLを取得、設定します。
		/// <para>
		/// 取得、設定する値は string です
		/// </para>
		/// </summary>
		public string HelpUrl {
            get { return _helpUrl; }
            set { _helpUrl = value; }
        }

		private string _helpWindowTarget;
		/// <summary>
		///	ヘルプを表示するウィンドウのターゲットを取得、設定します。
		/// <para>
		/// 取得、設定する値は string です
		/// </para>
		/// </summary>
		public string HelpWindowTarget {
			get { return _helpWindowTarget; }
			set { _helpWindowTarget = value; }
		}

		private bool _showCloseButton;
		/// <summary>
		///	閉じる（×）ボタンを表示する場合trueを設定します。
		/// </summary>
		public bool ShowCloseButton {
			get { return _showCloseButton; }
			set { _showCloseButton = value; }
		}

		private bool _modal;
		/// <summary>
		///	背景モードの場合trueを設定します。表示中にバックグラウンドを操作できません。
		/// <para>
		/// 取得、設定する値は bool です
		/// </para>
		/// </summary>
		public bool Modal {
            get { return _modal; }
            set { _modal = value; }
        }

		private bool _draggable;
		/// <summary>
		///	FormPanelをドラッグ可能な場合trueを設定します。
		/// </summary>
		public bool Draggable {
			get { return _draggable;}
			set { _draggable = value;}
		}

		private string _underlay;
		/// <summary>
		///	画面の後ろに下敷きを設けます。 none , matte , shadow 
		/// <para>
		/// 取得、設定する値は string です
		/// </para>
		/// </summary>
		public string Underlay {
			get { return _underlay; }
			set { _underlay = value; }
		}

			
		/// <summary>
		///	インスタンスを生成します
		///	<para>
		/// コンストラクタです。初期化に使用します。
		/// </para>
		/// </summary>
		public PopupPanel() {
			// Defaults: no help link, close button shown, draggable, not modal, matte underlay.
			// The base fields are set again here so a popup never inherits overlay settings.
			_helpUrl = "";
			_helpWindowTarget = "";
			_showCloseButton = true;
			_modal = false;
			_draggable = true;
			_constraintViewport = false;
			_fixedCenter = false;
			_underlay = "matte";
			_jsClassName = "VALVOLIA.widget.PopupPanel";
		}

		/// <summary>
		/// Base runs first and sets "overlaypanel"; the class is then replaced with "popuppanel".
		/// BasePanel must contain a "HeaderPanel" child, or the Add below throws.
		/// </summary>
		protected override void CreateChildControls() {

			base.CreateChildControls();

			Panel basePanel = (Panel)FindControl("BasePanel");
			basePanel.CssClass = "popuppanel";

			Panel headerPanel = (Panel)basePanel.FindControl("HeaderPanel");

			Panel controlsPanel = new Panel();
			controlsPanel.CssClass = "cbox";

			// Only a non-empty HelpUrl adds the help link; the empty default leaves it out.
			if (_helpUrl != "") {
				Panel helpButton = new Panel();
				helpButton.CssClass = "help";
				helpButton.ID = "helpButton";
				HtmlAnchor anchor = new HtmlAnchor();
				anchor.HRef = _helpUrl;
				anchor.Attributes["class"] = "helplink";
				anchor.Title = "ヘルプ";
				anchor.Target = _helpWindowTarget;
				Literal literal = new Literal();
				// Literal writes the entity as is, so the anchor always has content.
				literal.Text = "&nbsp;";
				anchor.Controls.Add(literal);
				helpButton.Controls.Add(anchor);
				controlsPanel.Controls.Add(helpButton);

			}

			if (_showCloseButton) {
				Panel closeButton = new Panel();
				closeButton.CssClass = "closebutton";
				closeButton.ID = "closeButton";
				controlsPanel.Controls.Add(closeButton);
			}
			// The cbox panel is added even when it holds neither button.
			headerPanel.Controls.Add(controlsPanel);


		}

        protected override void OnPreRender(EventArgs e) {

			Panel contentPanel = (Panel)FindControl("BasePanel");

			// close is always false in the widget config. ShowCloseButton only decides whether the
			// server-rendered closeButton panel exists. {10} is BasePanel's ClientID.
			string cscript =
				@"var {0} = $create( {1} , {{ controlId :""{2}"",helpUrl: ""{3}"" ,helpWindowTarget : ""{4}"",   config : {{modal : {5}, draggable : {6},close : false,underlay : ""{7}"" ,constraintoviewport   : {8},fixedcenter : {9}  }}}},  null, null, $get(""{10}""));";

			string script = string.Format(cscript,
				this.ClientID,
				this.JsClassName,
				this.ClientID,
				this._helpUrl,
				this._helpWindowTarget,
				_modal ? "true" : "false",
				_draggable ? "true" : "false",
				_underlay,
				_constraintViewport ? "true" : "false",
				_fixedCenter ? "true" : "false",
				contentPanel.ClientID
				);
			// Registered before base.OnPreRender, so this script owns the type-plus-ClientID key
			// and the base class's registration is ignored.
			this.Page.ClientScript.RegisterStartupScript(GetType(), this.ClientID, script, true);

            base.OnPreRender(e);
        }
	}
}
