/*
 * Writes a stylesheet link tag for each reference declared on the page's single manager and on the
 * proxy controls registered with it. In OnInit the manager stores itself in Page.Items, where
 * GetCurrent finds it, so proxies must initialise after it to reach RegisterProxy. At render time,
 * collectReferences merges the manager's own list with the proxies' lists before the tags are
 * written.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.ComponentModel;
using System.Security.Permissions;


namespace OBVITIX.Web.Controls {
	/// <summary>
	/// スタイルシートの参照定義情報を保持するクラスです。
	/// </summary>
	[
	ParseChildren(true),
	PersistChildren(false),
	NonVisualControl,
	DefaultProperty("StyleSheets"),
	AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal),
	AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)
	]
	public class StyleSheetManager : Control {

		#region Members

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

		private List<StyleSheetManagerProxy> _proxies;
		internal List<StyleSheetManagerProxy> Proxies {
			get {
				if (_proxies == null) {
					_proxies = new List<StyleSheetManagerProxy>();
				}
				return _proxies;
			}
		}


		#endregion

		#region Event Handlers

		/// <summary>
		/// <see cref="Control.Render(HtmlTextWriter)"/> メソッドを呼び出します。 
		/// </summary>
		/// <param name="writer">HTML出力を書き込む <see cref="HtmlTextWriter"/> です。 </param>
		public override void RenderControl(HtmlTextWriter writer) {

			List<StyleSheetReference> sheets = collectReferences();

			for (int i = 0; i < sheets.Count; i++) {
				StyleSheetReference sheet = sheets[i];
				// ResolveUrl turns an application-relative path such as "~/css/a.css" into a URL
				// the browser can use, and the result goes into href as returned.
				string path = this.Page.ResolveUrl(sheet.Path);
				string tgt ="<link rel=\"Stylesheet\" type=\"text/css\" href=\"" + path + "\" />";

				writer.Write(tgt);
			}
			base.RenderControl(writer);
		}

		/// <summary>
		/// <see cref="Control.Init"/> イベントを発生させます。 
		/// </summary>
		/// <param name="e">イベント データを格納している <see cref="EventArgs"/> です。</param>
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			if (!this.DesignMode) {
				Page page = this.Page;
				StyleSheetManager manager = GetCurrent(page);
				if (manager != null) {
					// A second manager on the same page finds the first one in Page.Items and
					// throws here, which keeps one manager per page.
					throw new Exception("a");
				}
				page.Items[typeof(StyleSheetManager)] = this;
			}
		}


		#endregion

		#region Methods
		private List<StyleSheetReference> collectReferences() {
			List<StyleSheetReference> references = new List<StyleSheetReference>();
			for (int i = 0; i < StyleSheets.Count; i++) {
				StyleSheetReference r = StyleSheets[i];
				references.Add(r);
			}

			// Proxy sheets are added in registration order and skipped when their Path is already
			// in the list, compared as exact strings before URL resolution. The manager's own
			// entries are not deduplicated: own a.css, a.css plus proxy a.css, b.css gives a.css,
			// a.css, b.css.
			foreach (StyleSheetManagerProxy p in this.Proxies) {
				foreach (StyleSheetReference r in p.StyleSheets) {
					if (references.FindIndex(rr=>rr.Path==r.Path) < 0) {
						references.Add(r);
					}
				}
			}
			return references;
		}

		/// <summary>
		/// 指定した <see cref="Page"/> の <see cref="StyleSheetManager"/> オブジェクトのインスタンスを返します。 
		/// </summary>
		/// <param name="page">現在の Web Forms の <see cref="Page"/> です。 </param>
		/// <returns>指定された <see cref="Page"/> の <see cref="StyleSheetManager"/> インスタンスを返します。 </returns>
		public static StyleSheetManager GetCurrent(Page page) {
			if (page == null) {
				throw new ArgumentNullException("page");
			}
			return (page.Items[typeof(StyleSheetManager)] as StyleSheetManager);
		}

		public void RegisterProxy(StyleSheetManagerProxy proxy) {
			// Registering the same proxy twice keeps a single entry, so its sheets are not
			// collected twice.
			if (!Proxies.Contains(proxy)) {
				Proxies.Add(proxy);
			}
		}


		#endregion
	}
}
