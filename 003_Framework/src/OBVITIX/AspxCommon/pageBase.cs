/*
 * Provides page helpers for an ASP.NET application. URLHistory keeps a list of visited URLs and
 * builds back links that carry a backed flag. ClientClassRegister turns .NET types into
 * client-side JavaScript: guarded namespace objects and constructor functions whose prototypes are
 * the JSON of a default instance. BuildScriptBlock writes the namespaces before the classes.
 * UIHelper offers static helpers that format paging text, build tooltips from field properties and
 * message resources, attach client handler names to Web controls, generate per-field validation
 * JavaScript and build mailto URLs. The emitted script calls client functions such as ID_onFocus,
 * CheckDecimal and ToNarrow, which the page must provide.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace OBVITIX.AspxCommon
{
	/// <summary>
	/// URL履歴クラス
	/// </summary>
	public class URLHistory
	{
		/// <summary>
		/// Ordered list of URL strings, oldest first; the last entry is the current page and the
		/// one before it is the back target.
		/// </summary>
		private System.Collections.ArrayList History;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public URLHistory()
		{
			// Starts empty, so GetPreviousPage returns an empty string until two pages have been
			// added.
			History = new System.Collections.ArrayList();
		}
		/// <summary>
		/// URLを履歴に追加する。
		/// </summary>
		/// <param name="aUrl">　URL </param>
		/// <param name="aBacked">　戻ってきたかどうかのフラグ</param>
		/// <returns>なし</returns>
		public void SetCurrentPage(string aUrl, bool aBacked)
		{
			// Any exception from the list operations is discarded, so this method never throws.
			try
			{
				// When returning, aUrl is ignored and only the last entry is dropped; for example
				// [A, B, C] becomes [A, B], which makes B current again.
				if (aBacked)
				{
					//戻ってきたとき最後のから取り除く
					if (History.Count >= 2)
					{
						// The count check keeps at least one entry, so repeated back steps stop at
						// the first page instead of emptying the list.
						History.RemoveAt(History.Count - 1);
					}
				}
				else
				{

					//新規に来たときURLを追加        		
					History.Add(aUrl);
				}
			}
			catch
			{
			}
			finally
			{
			}
			return;
		}
		/// <summary>
		/// 前画面を取得する。
		/// </summary>
		/// <returns>前画面のURLを保持した文字列（存在しない場合は文字列長0）</returns>
		public string GetPreviousPage()
		{
			// An empty string is the result when fewer than two pages are stored.
			String Url = "";
			//PREVIOUS AVAILABLEの場合はつける
			if (History.Count >= 2)
			{
				// Second-to-last entry, the page before the current one; with [A, B, C] this is B.
				Url = History[History.Count - 2].ToString();
				//バックフラグのパラメータを追加
				if (Url.IndexOf("?") >= 0)
				{
					// The URL already has a query string, so the flag is joined with "&":
					// "list.aspx?id=3" becomes "list.aspx?id=3&backed=true". A caller that reads
					// this flag can pass aBacked=true to SetCurrentPage so that the history
					// shrinks instead of growing.
					Url += "&backed=true";
				}
				else
				{
					// There is no query string yet, so "?" starts one: "list.aspx" becomes
					// "list.aspx?backed=true".
					Url += "?backed=true";
				}

			}
			return Url;
		}


	}

	/// <summary>
	/// クライアント側オブジェクトの初期化に使われる
	/// 登録クラスを管理するクラス
	/// </summary>
	public class ClientClassRegister
	{

		/// <summary>
		/// 初回作成時のテンプレート文字列
		/// </summary>
		private static string template = "{0} = function(){{\r\n}};\r\n{0}.prototype={1};\r\n";

		/// <summary>
		/// 登録されたクラスのクラス名と
		/// initilize用文字列のプロパティを持たせるためのハッシュテーブル
		/// </summary>
		private Dictionary<string, string> classDictionary;
		/// <summary>
		/// 登録された名前空間の文字列と
		/// initilize用文字列のプロパティを持たせるためのハッシュテーブル
		/// </summary>
		private Dictionary<string, string> namespaceDictionary;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ClientClassRegister()
		{
			// Keys are full class names and values are finished script fragments. Assigning to an
			// existing key replaces the earlier fragment, so each class appears once in the
			// output.
			this.classDictionary = new Dictionary<string, string>();
			// Keys are dotted namespace prefixes, and each prefix gets its own guarded
			// declaration.
			this.namespaceDictionary = new Dictionary<string, string>();
		}

		/// <summary>
		/// クライアント側に生成するクラスを登録する
		/// </summary>
		/// <param name="t">クラスの型定義</param>
		public void RegisterClass(Type t)
		{

			StringBuilder script = new StringBuilder();
			// The type needs a public parameterless constructor. The new instance supplies the
			// default property values that become the client prototype.
			object instance = Activator.CreateInstance(t);

			// The serializer is built for t and renders the instance as the JSON text placed after
			// "prototype=".
			OBVITIX.Serializer.JSONSerializer serializer
				 = new OBVITIX.Serializer.JSONSerializer(t);

			string json = serializer.Serialize(instance);

			// 初回の書式はこうなるみたい・・・
			script.Append(String.Format(ClientClassRegister.template, t.FullName, json));

			// The template's doubled braces come out of String.Format as single braces. For a type
			// A.B.Item and JSON text J, the fragment is "A.B.Item =
			// function(){\r\n};\r\nA.B.Item.prototype=J;\r\n".
			this.classDictionary[t.FullName] = script.ToString();

			// The class is assigned as a member of its namespace object, so every level of that
			// namespace is registered as well; BuildScriptBlock emits those declarations before
			// the class.
			RegisterNameSpace(t.Namespace);


		}

		/// <summary>
		/// クライアント側に生成する名前空間を登録する
		/// </summary>
		/// <param name="n">名前空間文字列</param>
		public void RegisterNameSpace(string n)
		{
			// Holds the dotted prefix built so far.
			String ns = "";
			// Example: "A.B.C" splits into A, B and C, which produces the prefixes "A", "A.B" and
			// "A.B.C" in turn.
			string[] nss = OBVITIX.Util.StringUtil.Split(n, ".");
			for (int i = 0; i < nss.Length; i++)
			{
				// A dot goes between parts but not before the first one.
				if (i > 0) ns += ".";
				ns += nss[i];

				// 名前空間を定義するコードが入ったスクリプトを保存する
				string scpt =
					 "if(typeof(" + ns + ") == \"undefined\") " + ns + " = {} ;";

				// Keying by prefix means a namespace shared by several classes is declared once.
				// The typeof guard keeps an existing client object from being replaced by an empty
				// one.
				this.namespaceDictionary[ns] = scpt;

			}
		}

		/// <summary>
		/// クライアント側プロパティとして保持されるべき
		/// initilizeスクリプトを構築します。
		/// ここで生成されたスクリプトはページのRenderメソッドにより、aspの
		/// ViewStateに影響しない形でscriptブロック中へレンダリングされます。
		/// aspの反映を防ぐため、aspの諸要素を使用してはいけません。
		/// </summary>
		/// <returns>構築されたスクリプトの全容</returns>
		public string BuildScriptBlock()
		{
			StringBuilder js = new StringBuilder();
			// All namespace declarations are written first so that those objects exist when the
			// class assignments after them run.
			foreach (KeyValuePair<string, string> pair in this.namespaceDictionary)
			{
				js.AppendLine(pair.Value);
			}
			// Class fragments follow, one for each registered type.
			foreach (KeyValuePair<string, string> pair in this.classDictionary)
			{
				js.AppendLine(pair.Value);
			}

			// Returns an empty string when nothing has been registered.
			return js.ToString();
		}

	}


	/// <summary>
	/// 画面表示用の補助メソッド群
	/// </summary>
	public class UIHelper
	{
		/// <summary>
		/// The constructor is private because the class only offers static members.
		/// </summary>
		private UIHelper()
		{

		}

		/// <summary>
		/// 全体ページ数の表示文字列を取得する。
		/// </summary>
		/// <param name="aTotal">対象レコードの合計</param>
		/// <param name="aOffset">レコードの開始行番号</param>
		/// <param name="aLimit">ページ上に表示される行数</param>
		/// <returns>目的のページ数の表示文字列</returns>
		public static string GetPageNumberDisplay(int aTotal, int aOffset, int aLimit)
		{
			// Total pages round up: aTotal 25 with aLimit 10 gives 24/10+1 = 3. An aTotal of 0
			// gives -1/10+1 = 1, because integer division truncates toward zero. The current page
			// is aOffset/aLimit+1, so aOffset 21 gives 3 and the text "3&nbsp;/&nbsp;3ページ". An
			// aLimit of zero throws DivideByZeroException, which the catch turns into an empty
			// result.
			try
			{
				//総ページ数
				int lTotalPage = (aTotal - 1) / aLimit + 1;
				//指定ページ
				return ((aOffset / aLimit) + 1).ToString() + "&nbsp;/&nbsp;" + lTotalPage.ToString() + "ページ";

			}
			catch
			{

			}
			finally
			{
			}
			// Reached only after an exception, such as a zero aLimit.
			return "";
		}

		/// <summary>
		/// 全体件数の表示文字列を取得する。
		/// </summary>
		/// <param name="aTotal">対象レコードの合計</param>
		/// <param name="aOffset">レコードの開始行番号</param>
		/// <param name="aLimit">ページ上に表示される行数</param>
		/// <returns>目的のページ数の表示文字列</returns>
		public static string GetListCountDisplay(int aTotal, int aOffset, int aLimit)
		{
			try
			{
				// Number of rows on this page; it assumes a full page until the check below says
				// otherwise.
				int lPageEnd = aLimit;
				//最後のページの場合、ページ数を減らす。
				if (aOffset + lPageEnd - 1 > aTotal)
				{
					// Partial last page, with aOffset as a 1-based row number: aTotal 25, aOffset
					// 21 and aLimit 10 give 21+10-1 = 30 > 25, so 25-21+1 = 5 rows and a displayed
					// range of 21 to 25.
					lPageEnd = aTotal - aOffset + 1;
				}
				//指定ページ内の範囲
				int lEndRecord = aOffset + lPageEnd - 1;
				// With no records the start shows 0. The end still comes from the arithmetic
				// above: aTotal 0 and aOffset 1 give pageEnd 0 and an end of 0, so the range reads
				// "0件 - 0件".
				int lStartRecord = aTotal == 0 ? 0 : aOffset;


				// For the partial-page example this yields "全体25件中 21件 - 25件を表示しています".
				return "全体" + aTotal.ToString()
					+ "件中 " + lStartRecord.ToString() + "件 - " + lEndRecord.ToString() + "件を表示しています";

			}
			catch
			{

			}
			finally
			{
			}
			// Reached only if the block above throws.
			return "";
		}

		/// <summary>
		/// 次のページの表示件数をカウントする
		/// </summary>
		/// <param name="aTotal">対象レコードの合計</param>
		/// <param name="aOffset">レコードの開始行番号</param>
		/// <param name="aLimit">ページ上に表示される行数</param>
		/// <returns>次のページの件数</returns>
		public static int GetNextPageCount(int aTotal, int aOffset, int aLimit)
		{
			try
			{
				// 1-based start row of the following page.
				int lNextOffset = aOffset + aLimit;
				// Row just past a full next page, used only to detect whether that page would run
				// beyond aTotal.
				int lNextPageEnd = lNextOffset + aLimit;
				int lPageCount = aLimit;
				//次のページが最後のページの場合、残りの件数を計算
				if (lNextPageEnd > aTotal)
				{
					// Example: aTotal 25, aOffset 11 and aLimit 10 give a next offset of 21 and a
					// next end of 31 > 25, so 25-21+1 = 5 rows. When the next end does not pass
					// aTotal, a full aLimit is returned.
					lPageCount = aTotal - lNextOffset + 1;
				}
				return lPageCount;
			}
			catch
			{

			}
			finally
			{
			}
			// Reached only if the block above throws.
			return 0;
		}

		/// <summary>
		/// 前のページの表示件数をカウントする
		/// </summary>
		/// <param name="aTotal">対象レコードの合計</param>
		/// <param name="aOffset">レコードの開始行番号</param>
		/// <param name="aLimit">ページ上に表示される行数</param>
		/// <returns>前のページの件数</returns>
		public static int GetPrevPageCount(int aTotal, int aOffset, int aLimit)
		{
			try
			{
				// Start row that the previous page would have if a full page back were possible.
				int lPrevOffset = aOffset - aLimit;
				int lPageCount = aLimit;
				//前のページが先頭に届かない場合、残りの件数を計算
				if (lPrevOffset < 1)
				{
					// Going back would pass row 1, so only the rows before aOffset count. aOffset
					// 5 with aLimit 10 gives prevOffset -5 and 4 rows; aOffset 21 gives prevOffset
					// 11 and the full 10.
					lPageCount = aOffset - 1;
				}
				return lPageCount;
			}
			catch
			{

			}
			finally
			{
			}
			return 0;
		}

		/// <summary>
		/// 項目プロパティからツールヒントを生成する
		/// デフォルトは全角有り
		/// </summary>
		/// <param name="aProperty">項目</param>
		/// <returns>ツールヒント</returns>
		public static string TipText(OBVITIX.FieldProperties.FieldProperty aProperty)
		{
			// Every shorter overload forwards to the four-argument version. Here that means the
			// "common" sub-system, an empty language that selects the current UI culture, and the
			// default character width.
			return TipText(aProperty, "common", "", CharcterWidth.Default);
		}

		/// <summary>
		/// 項目プロパティからツールヒントを生成する
		/// </summary>
		/// <param name="aProperty">項目</param>
		/// <param name="charWidth">入力可能文字列の幅</param>
		/// <returns>ツールヒント</returns>
		public static string TipText(OBVITIX.FieldProperties.FieldProperty aProperty, CharcterWidth charWidth)
		{
			return TipText(aProperty, "common", "", charWidth);
		}

		/// <summary>
		/// 項目プロパティからツールヒントを生成する
		/// </summary>
		/// <param name="aProperty">項目</param>
		/// <param name="aSubSystem">サブシステム</param>
		/// <returns>ツールヒント</returns>
		public static string TipText(OBVITIX.FieldProperties.FieldProperty aProperty, string aSubSystem)
		{
			// The sub-system is the first resource parameter and selects which message resource
			// set holds the tooltip texts.
			return TipText(aProperty, aSubSystem, "", CharcterWidth.Default);
		}

		/// <summary>
		/// 項目プロパティからツールヒントを生成する
		/// </summary>
		/// <param name="aProperty">項目</param>
		/// <param name="aSubSystem">サブシステム</param>
		/// <param name="charWidth">入力可能文字列の幅</param>
		/// <returns>ツールヒント</returns>
		public static string TipText(OBVITIX.FieldProperties.FieldProperty aProperty, string aSubSystem, CharcterWidth charWidth)
		{
			return TipText(aProperty, aSubSystem, "", charWidth);
		}

		/// <summary>
		/// 項目プロパティからツールヒントを生成する
		/// </summary>
		/// <param name="aProperty">項目</param>
		/// <param name="aSubSystem">サブシステム</param>
		/// <param name="aLanguage">言語</param>
		/// <returns>ツールヒント</returns>
		public static string TipText(OBVITIX.FieldProperties.FieldProperty aProperty, string aSubSystem, string aLanguage)
		{
			return TipText(aProperty, aSubSystem, aLanguage, CharcterWidth.Default);
		}

		/// <summary>
		/// 項目プロパティからツールヒントを生成する
		/// </summary>
		/// <param name="aProperty">項目</param>
		/// <param name="aSubSystem">サブシステム</param>
		/// <param name="aLanguage">言語</param>
		/// <param name="charWidth">入力可能文字列の幅</param>
		/// <returns>ツールヒント</returns>
		public static string TipText(OBVITIX.FieldProperties.FieldProperty aProperty, string aSubSystem, string aLanguage, CharcterWidth charWidth)
		{

			// The tooltip starts empty and gains, in this order, a required marker and then a
			// length text.
			string tip = "";
			string str;
			string key;
			int length = 0;
			//入力可能文字数算出
			switch (charWidth)
			{

				// Default counts the raw Length in single-width units and uses the plain length
				// message.
				case CharcterWidth.Default:	//半角全角の場合
					key = "TIPTEXT_STRING_LENGTH";
					length = aProperty.Length;
					break;
				// Double and All both halve Length with integer division, so 21 becomes 10; they
				// differ only in the message key.
				case CharcterWidth.Double:	//全角単位の場合
					key = "TIPTEXT_STRING_LENGTH_DOUBLE";
					length = aProperty.Length / 2;
					break;
				case CharcterWidth.All:	//全角の場合
					key = "TIPTEXT_STRING_LENGTH_ALL";
					length = aProperty.Length / 2;
					break;
				// Reached only by values outside the declared members, since Single has the same
				// value as Default and matches the first case.
				default:
					key = "TIPTEXT_STRING_LENGTH";
					length = aProperty.Length;
					break;
			}

			// The switch above runs outside this block, so errors caught here come only from the
			// resource lookup and the field property.
			try
			{
				string[] resourceParameter = new string[2];
				resourceParameter[0] = aSubSystem;
				// An empty aLanguage falls back to the two-letter code of the current UI culture,
				// such as "ja" or "en".
				resourceParameter[1] = aLanguage != "" ? aLanguage : System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				// The factory receives the sub-system and the language together and returns the
				// matching message resource.
				OBVITIX.MessageResources.MessageResource message
						= OBVITIX.MessageResources.MessageResourceFactory.GetInstance(resourceParameter);

				// Non-nullable fields get the required text from the resources first.
				if (!aProperty.IsNullable)	//必須の場合（＊）をつける
				{
					str = message.GetString("TIPTEXT_STRING_REQUIRED");
					tip = tip + str;
				}
				// The length text is added only for string fields. The message is a format string
				// whose {0} receives the length computed above.
				if (aProperty.FieldType == typeof(string))
				{
					str = message.GetString(key);
					tip = tip + string.Format(str, length.ToString());
				}

			}
			catch (Exception ex)
			{
				// Exceptions go back to the caller rather than producing a partial tooltip.
				throw (ex);
			}
			finally
			{
			}
			return tip;


		}
		/// <summary>
		/// 文字列を指定文字数で区切る。
		/// </summary>
		/// <param name="aValue">対象文字列</param>
		/// <param name="aLength">表示文字数</param>
		/// <returns>区切った文字列</returns>
		public static string ShortString(string aValue, int aLength)
		{
			string lRetStr = "";
			// Width is measured in bytes, so double-width characters count twice, and aLength uses
			// the same units. A longer string is cut to aLength bytes with LeftB and then gets
			// "・・・" appended, so the result is longer than aLength.
			if (OBVITIX.Util.StringUtil.LengthB(aValue) > aLength)
			{
				//全角は2バイト、その他は1バイトと判定するためB系の関数を使う
				lRetStr = OBVITIX.Util.StringUtil.LeftB(aValue, aLength) + "・・・";
			}
			else
			{
				// Strings within the limit are returned unchanged, without the suffix.
				lRetStr = aValue;
			}
			return lRetStr;
		}

		/// <summary>
		/// WEBファンクションのため、項目プロパティの値に合わせてコントロールに属性を付加する
		/// デフォルトは全角可能文字列。
		/// </summary>
		/// <param name="fp">項目プロパティ</param>
		/// <param name="control">項目に対応した入力コントロール</param>
		/// <returns>なし</returns>
		public static void InitFieldObject(OBVITIX.FieldProperties.FieldProperty fp, System.Web.UI.Control control)
		{
			// Uses the default width, which counts single-width units for the tooltip length.
			InitFieldObject(fp, control, CharcterWidth.Default);
		}

		/// <summary>
		/// WEBファンクションのため、項目プロパティの値に合わせてコントロールに属性を付加する
		/// </summary>
		/// <param name="fp">項目プロパティ</param>
		/// <param name="control">項目に対応した入力コントロール</param>
		/// <param name="charWidth">入力可能文字列の幅</param>
		/// <returns>なし</returns>
		public static void InitFieldObject(OBVITIX.FieldProperties.FieldProperty fp, System.Web.UI.Control control, CharcterWidth charWidth)
		{
			// Branches are tested in order and only the first matching control type is configured;
			// a control of any other type is left unchanged.
			if (control is System.Web.UI.WebControls.TextBox)
			{
				// Each handler name is the server-side ID plus a suffix, not the ClientID. A
				// control with ID txtName therefore needs client functions such as
				// txtName_onFocus, txtName_onBlur and txtName_onChange.
				System.Web.UI.WebControls.TextBox tb = (System.Web.UI.WebControls.TextBox)control;
				//MAXLENGTH属性を設定
				tb.MaxLength = fp.MaxLength;
				//ツールヒントを設定
				tb.ToolTip = TipText(fp, charWidth);
				//TextBoxの各イベントにメソッドを登録
				tb.Attributes["onfocus"] = control.ID + "_onFocus(this)";
				// Decimal fields pass precision and scale to the blur handler; for ID Price with
				// precision 8 and scale 2 the attribute is "Price_onBlur(this,8,2)".
				if (fp is OBVITIX.FieldProperties.DecimalFieldProperty)
				{
					OBVITIX.FieldProperties.DecimalFieldProperty dfp = (OBVITIX.FieldProperties.DecimalFieldProperty)fp;
					tb.Attributes["onblur"] = control.ID + String.Format("_onBlur(this,{0},{1})", dfp.Precision, dfp.Scale);
				}
				else
				{
					tb.Attributes["onblur"] = control.ID + "_onBlur(this)";

				}
				// Text boxes wire _onChange only to onchange, while the list and check controls
				// below wire it to both onclick and onchange.
				tb.Attributes["onchange"] = control.ID + "_onChange(this)";

			}
			else if (control is System.Web.UI.WebControls.DropDownList)
			{
				// Drop-down lists get a tooltip and handlers but no MaxLength.
				System.Web.UI.WebControls.DropDownList ddl = (System.Web.UI.WebControls.DropDownList)control;
				//ツールヒントを設定
				ddl.ToolTip = TipText(fp, charWidth);

				//DropDownListの各イベントにメソッドを登録
				ddl.Attributes["onfocus"] = control.ID + "_onFocus(this)";
				ddl.Attributes["onblur"] = control.ID + "_onBlur(this)";
				// onclick and onchange call the same _onChange handler, so it can run more than
				// once for a single interaction.
				ddl.Attributes["onclick"] = control.ID + "_onChange(this)";
				ddl.Attributes["onchange"] = control.ID + "_onChange(this)";
			}
			else if (control is System.Web.UI.WebControls.CheckBox)
			{
				System.Web.UI.WebControls.CheckBox cb = (System.Web.UI.WebControls.CheckBox)control;
				//ツールヒントを設定
				cb.ToolTip = TipText(fp, charWidth);

				//CheckBoxの各イベントにメソッドを登録
				cb.Attributes["onfocus"] = control.ID + "_onFocus(this)";
				cb.Attributes["onblur"] = control.ID + "_onBlur(this)";
				cb.Attributes["onclick"] = control.ID + "_onChange(this)";
				cb.Attributes["onchange"] = control.ID + "_onChange(this)";
			}
			else if (control is System.Web.UI.WebControls.RadioButton)
			{
				System.Web.UI.WebControls.RadioButton rb = (System.Web.UI.WebControls.RadioButton)control;
				//ツールヒントを設定
				rb.ToolTip = TipText(fp, charWidth);
				rb.ToolTip = TipText(fp);

				//RadioButtonの各イベントにメソッドを登録
				rb.Attributes["onfocus"] = control.ID + "_onFocus(this)";
				rb.Attributes["onblur"] = control.ID + "_onBlur(this)";
				rb.Attributes["onclick"] = control.ID + "_onChange(this)";
				rb.Attributes["onchange"] = control.ID + "_onChange(this)";
			}
			else if (control is System.Web.UI.WebControls.CheckBoxList)
			{
				System.Web.UI.WebControls.CheckBoxList cbl = (System.Web.UI.WebControls.CheckBoxList)control;
				//ツールヒントを設定
				cbl.ToolTip = TipText(fp, charWidth);

				//CheckBoxListの各イベントにメソッドを登録
				cbl.Attributes["onfocus"] = control.ID + "_onFocus(this)";
				cbl.Attributes["onblur"] = control.ID + "_onBlur(this)";
				cbl.Attributes["onclick"] = control.ID + "_onChange(this)";
				cbl.Attributes["onchange"] = control.ID + "_onChange(this)";
			}
			else if (control is System.Web.UI.WebControls.RadioButtonList)
			{
				System.Web.UI.WebControls.RadioButtonList rbl = (System.Web.UI.WebControls.RadioButtonList)control;
				//ツールヒントを設定
				rbl.ToolTip = TipText(fp, charWidth);

				//RadioButtonListの各イベントにメソッドを登録
				rbl.Attributes["onfocus"] = control.ID + "_onFocus(this)";
				rbl.Attributes["onblur"] = control.ID + "_onBlur(this)";
				rbl.Attributes["onclick"] = control.ID + "_onChange(this)";
				rbl.Attributes["onchange"] = control.ID + "_onChange(this)";

			}
			else if (control is OBVITIX.Web.Controls.CheckBoxEx)
			{
				// The extended check box and radio button get event wiring only, with no tooltip.
				OBVITIX.Web.Controls.CheckBoxEx cbx = (OBVITIX.Web.Controls.CheckBoxEx)control;

				//CheckBoxの各イベントにメソッドを登録
				cbx.Attributes["onfocus"] = control.ID + "_onFocus(this)";
				cbx.Attributes["onblur"] = control.ID + "_onBlur(this)";
				cbx.Attributes["onclick"] = control.ID + "_onChange(this)";
				cbx.Attributes["onchange"] = control.ID + "_onChange(this)";
			}
			else if (control is OBVITIX.Web.Controls.RadioButtonEx)
			{
				OBVITIX.Web.Controls.RadioButtonEx rbx = (OBVITIX.Web.Controls.RadioButtonEx)control;

				//CheckBoxの各イベントにメソッドを登録
				rbx.Attributes["onfocus"] = control.ID + "_onFocus(this)";
				rbx.Attributes["onblur"] = control.ID + "_onBlur(this)";
				rbx.Attributes["onclick"] = control.ID + "_onChange(this)";
				rbx.Attributes["onchange"] = control.ID + "_onChange(this)";
			}

		}

		/// <summary>
		/// WEBファンクションのため、項目プロパティの値に合わせてコントロールに属性を付加する
		/// </summary>
		/// <param name="fp">項目プロパティ</param>
		/// <param name="control">項目に対応した入力コントロール</param>
		/// <param name="charWidth">入力可能文字列の幅</param>
		/// <returns>なし</returns>
		public static void registerDefaultAttributes(System.Web.UI.Control control, string clientNamespace, OBVITIX.FieldProperties.FieldProperty fp, CharcterWidth charWidth)
		{
			// Prefix for handler names. An empty clientNamespace leaves the names as
			// InitFieldObject builds them; otherwise "App.Form" turns "txt_onFocus(this)" into
			// "App.Form.txt_onFocus(this)", a member of an object such as RegisterNameSpace
			// declares.
			string beginNS = "";
			if (clientNamespace != "") beginNS = clientNamespace + ".";
			// Same branches and attributes as InitFieldObject; only the handler prefix and the
			// parameter order differ.
			if (control is System.Web.UI.WebControls.TextBox)
			{
				System.Web.UI.WebControls.TextBox tb = (System.Web.UI.WebControls.TextBox)control;
				//MAXLENGTH属性を設定
				tb.MaxLength = fp.MaxLength;
				//ツールヒントを設定
				tb.ToolTip = TipText(fp, charWidth);
				//TextBoxの各イベントにメソッドを登録
				tb.Attributes["onfocus"] = beginNS + control.ID + "_onFocus(this)";
				if (fp is OBVITIX.FieldProperties.DecimalFieldProperty)
				{
					OBVITIX.FieldProperties.DecimalFieldProperty dfp = (OBVITIX.FieldProperties.DecimalFieldProperty)fp;
					tb.Attributes["onblur"] = beginNS + control.ID + String.Format("_onBlur(this,{0},{1})", dfp.Precision, dfp.Scale);
				}
				else
				{
					tb.Attributes["onblur"] = beginNS + control.ID + "_onBlur(this)";

				}
				tb.Attributes["onchange"] = beginNS + control.ID + "_onChange(this)";

			}
			else if (control is System.Web.UI.WebControls.DropDownList)
			{
				System.Web.UI.WebControls.DropDownList ddl = (System.Web.UI.WebControls.DropDownList)control;
				//ツールヒントを設定
				ddl.ToolTip = TipText(fp, charWidth);

				//DropDownListの各イベントにメソッドを登録
				ddl.Attributes["onfocus"] = beginNS + control.ID + "_onFocus(this)";
				ddl.Attributes["onblur"] = beginNS + control.ID + "_onBlur(this)";
				ddl.Attributes["onclick"] = beginNS + control.ID + "_onChange(this)";
				ddl.Attributes["onchange"] = beginNS + control.ID + "_onChange(this)";
			}
			else if (control is System.Web.UI.WebControls.CheckBox)
			{
				System.Web.UI.WebControls.CheckBox cb = (System.Web.UI.WebControls.CheckBox)control;
				//ツールヒントを設定
				cb.ToolTip = TipText(fp, charWidth);

				//CheckBoxの各イベントにメソッドを登録
				cb.Attributes["onfocus"] = beginNS + control.ID + "_onFocus(this)";
				cb.Attributes["onblur"] = beginNS + control.ID + "_onBlur(this)";
				cb.Attributes["onclick"] = beginNS + control.ID + "_onChange(this)";
				cb.Attributes["onchange"] = beginNS + control.ID + "_onChange(this)";
			}
			else if (control is System.Web.UI.WebControls.RadioButton)
			{
				System.Web.UI.WebControls.RadioButton rb = (System.Web.UI.WebControls.RadioButton)control;
				//ツールヒントを設定
				rb.ToolTip = TipText(fp, charWidth);
				rb.ToolTip = TipText(fp);

				//RadioButtonの各イベントにメソッドを登録
				rb.Attributes["onfocus"] = beginNS + control.ID + "_onFocus(this)";
				rb.Attributes["onblur"] = beginNS + control.ID + "_onBlur(this)";
				rb.Attributes["onclick"] = beginNS + control.ID + "_onChange(this)";
				rb.Attributes["onchange"] = beginNS + control.ID + "_onChange(this)";
			}
			else if (control is System.Web.UI.WebControls.CheckBoxList)
			{
				System.Web.UI.WebControls.CheckBoxList cbl = (System.Web.UI.WebControls.CheckBoxList)control;
				//ツールヒントを設定
				cbl.ToolTip = TipText(fp, charWidth);

				//CheckBoxListの各イベントにメソッドを登録
				cbl.Attributes["onfocus"] = beginNS + control.ID + "_onFocus(this)";
				cbl.Attributes["onblur"] = beginNS + control.ID + "_onBlur(this)";
				cbl.Attributes["onclick"] = beginNS + control.ID + "_onChange(this)";
				cbl.Attributes["onchange"] = beginNS + control.ID + "_onChange(this)";
			}
			else if (control is System.Web.UI.WebControls.RadioButtonList)
			{
				System.Web.UI.WebControls.RadioButtonList rbl = (System.Web.UI.WebControls.RadioButtonList)control;
				//ツールヒントを設定
				rbl.ToolTip = TipText(fp, charWidth);

				//RadioButtonListの各イベントにメソッドを登録
				rbl.Attributes["onfocus"] = beginNS + control.ID + "_onFocus(this)";
				rbl.Attributes["onblur"] = beginNS + control.ID + "_onBlur(this)";
				rbl.Attributes["onclick"] = beginNS + control.ID + "_onChange(this)";
				rbl.Attributes["onchange"] = beginNS + control.ID + "_onChange(this)";

			}
			else if (control is OBVITIX.Web.Controls.CheckBoxEx)
			{
				OBVITIX.Web.Controls.CheckBoxEx cbx = (OBVITIX.Web.Controls.CheckBoxEx)control;

				//CheckBoxの各イベントにメソッドを登録
				cbx.Attributes["onfocus"] = beginNS + control.ID + "_onFocus(this)";
				cbx.Attributes["onblur"] = beginNS + control.ID + "_onBlur(this)";
				cbx.Attributes["onclick"] = beginNS + control.ID + "_onChange(this)";
				cbx.Attributes["onchange"] = beginNS + control.ID + "_onChange(this)";
			}
			else if (control is OBVITIX.Web.Controls.RadioButtonEx)
			{
				OBVITIX.Web.Controls.RadioButtonEx rbx = (OBVITIX.Web.Controls.RadioButtonEx)control;

				//CheckBoxの各イベントにメソッドを登録
				rbx.Attributes["onfocus"] = beginNS + control.ID + "_onFocus(this)";
				rbx.Attributes["onblur"] = beginNS + control.ID + "_onBlur(this)";
				rbx.Attributes["onclick"] = beginNS + control.ID + "_onChange(this)";
				rbx.Attributes["onchange"] = beginNS + control.ID + "_onChange(this)";
			}

		}

		/// <summary>
		/// 入力チェック用Imageコントロールにスタイルを設定する
		/// </summary>
		/// <param name="property">項目プロパティ</param>
		/// <param name="markerLabel">マーク表示用Imageコントロール</param>
		/// <returns></returns>
		public static void SetMarkerStyle(OBVITIX.FieldProperties.FieldProperty property, System.Web.UI.WebControls.Image markerLabel)
		{
			// The image URLs are application-relative ("~/"), and the Image control resolves them
			// when it renders.
			if (!property.IsNullable)
			{
				//必須時 赤マークを表示
				markerLabel.ImageUrl = "~/images/etc/pochi_red.gif";
			}
			else
			{
				//任意時 黒マークを表示
				markerLabel.ImageUrl = "~/images/etc/pochi.gif";
			}
		}


		/// <summary>
		/// チェック用スクリプトを生成する
		/// </summary>
		/// <param name="property">項目プロパティ</param>
		/// <param name="control">項目プロパティ</param>
		/// <returns>チェック用スクリプト</returns>
		public static string BuildFieldCheckScript(OBVITIX.FieldProperties.FieldProperty property,
			System.Web.UI.WebControls.WebControl control)
		{

			StringBuilder check = new StringBuilder();

			// The generated function is named after the ClientID plus "_check". It returns true
			// for valid input, and returns false after appending a message to the client global
			// ValidationMessage.
			check.Append("function " + control.ClientID + "_check(){" + System.Environment.NewLine);

			//TextBoxだの取得
			check.Append("        var obj = document.getElementById('" + control.ClientID + "');" + System.Environment.NewLine);

			//必須項目の場合
			if (!property.IsNullable)
			{
				// The required check runs on the raw value before trimming, through CheckRequired,
				// a client function the page must provide.
				check.Append("    if(!CheckRequired(obj.value)){" + System.Environment.NewLine);
				// DisplayName is placed inside a single-quoted JavaScript string. The C# "\\r\\n"
				// emits the two-character escapes \r\n into the script.
				check.Append("        ValidationMessage += '" + property.DisplayName + "は必須入力です。\\r\\n'; " + System.Environment.NewLine);
				check.Append("        return false; " + System.Environment.NewLine);
				check.Append("    }" + System.Environment.NewLine);
			}
			//前後ブランクトリム
			check.Append("    obj.value = Trim(obj.value);" + System.Environment.NewLine);

			// After trimming, an empty optional field counts as valid and skips the type checks
			// below.
			check.Append("    if(obj.value =='') return true;" + System.Environment.NewLine);

			//整数型の場合
			if (property.GetType() == typeof(OBVITIX.FieldProperties.IntFieldProperty))
			{
				// The type tests compare GetType() for equality, so they match only the exact
				// class and never a subclass. When no block matches, the generated function ends
				// without a return statement. Numeric values are passed through the client
				// ToNarrow function and written back before CheckDecimal receives them with
				// Precision and Scale.
				check.Append("    obj.value = ToNarrow(obj.value);" + System.Environment.NewLine);
				check.Append("    if(!CheckDecimal(obj.value," + property.Precision + "," + property.Scale + ")){" + System.Environment.NewLine);
				check.Append("        ValidationMessage += '" + property.DisplayName + "の入力に誤りがあります。\\r\\n'; " + System.Environment.NewLine);
				check.Append("        return false; " + System.Environment.NewLine);
				check.Append("    }" + System.Environment.NewLine);
				check.Append("    return true; " + System.Environment.NewLine);

			}
			//バイト型の場合
			if (property.GetType() == typeof(OBVITIX.FieldProperties.ByteFieldProperty))
			{
				// The byte, float and decimal blocks emit the same script as the integer block.
				check.Append("    obj.value = ToNarrow(obj.value);" + System.Environment.NewLine);
				check.Append("    if(!CheckDecimal(obj.value," + property.Precision + "," + property.Scale + ")){" + System.Environment.NewLine);
				check.Append("        ValidationMessage += '" + property.DisplayName + "の入力に誤りがあります。\\r\\n'; " + System.Environment.NewLine);
				check.Append("        return false; " + System.Environment.NewLine);
				check.Append("    }" + System.Environment.NewLine);
				check.Append("    return true; " + System.Environment.NewLine);

			}
			//FloatFieldPropertyの場合
			if (property.GetType() == typeof(OBVITIX.FieldProperties.FloatFieldProperty))
			{
				check.Append("    obj.value = ToNarrow(obj.value);" + System.Environment.NewLine);
				check.Append("    if(!CheckDecimal(obj.value," + property.Precision + "," + property.Scale + ")){" + System.Environment.NewLine);
				check.Append("        ValidationMessage += '" + property.DisplayName + "の入力に誤りがあります。\\r\\n'; " + System.Environment.NewLine);
				check.Append("        return false; " + System.Environment.NewLine);
				check.Append("    }" + System.Environment.NewLine);
				check.Append("    return true; " + System.Environment.NewLine);
			}
			//DecimalFieldPropertyの場合
			if (property.GetType() == typeof(OBVITIX.FieldProperties.DecimalFieldProperty))
			{
				check.Append("    obj.value = ToNarrow(obj.value);" + System.Environment.NewLine);
				check.Append("    if(!CheckDecimal(obj.value," + property.Precision + "," + property.Scale + ")){" + System.Environment.NewLine);
				check.Append("        ValidationMessage += '" + property.DisplayName + "の入力に誤りがあります。\\r\\n'; " + System.Environment.NewLine);
				check.Append("        return false; " + System.Environment.NewLine);
				check.Append("    }" + System.Environment.NewLine);
				check.Append("    return true; " + System.Environment.NewLine);

			}

			//DateFieldPropertyの場合
			if (property.GetType() == typeof(OBVITIX.FieldProperties.DateFieldProperty))
			{
				check.Append("    obj.value = ToNarrow(obj.value);" + System.Environment.NewLine);
				// The date check passes only Precision to CheckDate.
				check.Append("    if(!CheckDate(obj.value," + property.Precision + ")){" + System.Environment.NewLine);
				check.Append("       ValidationMessage += '" + property.DisplayName + "の入力に誤りがあります。\\r\\n'; " + System.Environment.NewLine);
				check.Append("            return false; " + System.Environment.NewLine);
				check.Append("    }" + System.Environment.NewLine);
				check.Append("    return true; " + System.Environment.NewLine);

			}
			//StringFieldPropertyの場合
			if (property.GetType() == typeof(OBVITIX.FieldProperties.StringFieldProperty))
			{

				// String fields skip ToNarrow. CheckString receives Precision as its limit, and a
				// failure reports the input as too long.
				check.Append("    if(!CheckString(obj.value," + property.Precision + ")){" + System.Environment.NewLine);
				check.Append("         ValidationMessage += '" + property.DisplayName + "の入力が長すぎます。\\r\\n'; " + System.Environment.NewLine);
				check.Append("            return false; " + System.Environment.NewLine);
				check.Append("    }" + System.Environment.NewLine);
				check.Append("    return true; " + System.Environment.NewLine);

			}

			// Closing brace of the generated function; the whole text is returned for the caller
			// to place in a script block.
			check.Append("}" + System.Environment.NewLine);
			return check.ToString();
		}

		/// <summary>
		/// ハッシュテーブルの値を指定して、ドロップダウンリストの選択値を自動選択する
		/// </summary>
		/// <param name="dropdown">ドロップダウンリストのオブジェクト</param>
		/// <param name="val">選択する値</param>
		public static void SelectDropDown(
			System.Web.UI.WebControls.DropDownList dropdown, object val)
		{
			// The value is converted to text first, so numbers and other objects match item values
			// by their string form.
			string str = OBVITIX.Util.StringUtil.StringValue(val);
			System.Web.UI.WebControls.ListItem li = dropdown.Items.FindByValue(str);
			if (li != null)
			{
				// ASP.NET throws when SelectedValue is set to a value missing from the list, so it
				// is set only when a matching item exists; otherwise the current selection stays.
				dropdown.SelectedValue = str;
			}
		}

		public static void SetCheckBoxListChecked(System.Web.UI.WebControls.CheckBoxList clist, List<int> vlist)
		{
			// Only selects items: already selected items stay selected, and values with no
			// matching item are ignored.
			foreach (int n in vlist)
			{
				System.Web.UI.WebControls.ListItem li = clist.Items.FindByValue(n.ToString());
				if (li != null)
				{
					li.Selected = true;
				}
			}
		}

		public static List<int> GetCheckBoxListChecked(System.Web.UI.WebControls.CheckBoxList clist)
		{
			List<int> vlist = new List<int>();
			// Values are collected in item order and converted with NumberUtil.IntValue.
			foreach (System.Web.UI.WebControls.ListItem li in clist.Items)
			{
				if (li.Selected)
				{
					vlist.Add(OBVITIX.Util.NumberUtil.IntValue(li.Value));
				}
			}
			return vlist;
		}

		/// <summary>
		/// 文字エンコードを切り替え可能としたメール送信用URL生成処理
		/// </summary>
		/// <param name="toAddr">To アドレス</param>
		/// <param name="subject">メールタイトル</param>
		/// <param name="body">メール本文</param>
		/// <param name="ccAddr">Cc アドレス</param>
		/// <param name="bccAddr">Bac アドレス</param>
		/// <returns>メール送信用URL</returns>
		public static string BuildMailtoUrl(string toAddr, string subject, string body,
			string ccAddr, string bccAddr)
		{

			// Non-ASCII characters are percent-encoded as their Shift_JIS bytes rather than as
			// UTF-8.
			System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("Shift_JIS");

			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// The path stays empty and the address goes in a "to" field, which gives
			// "mailto:?to=...". UrlEncode writes spaces as "+", and a mailto URL would read that
			// as a literal plus, so each "+" becomes "%20". A plus the user typed was already
			// encoded as "%2B" and is not affected.
			sb.Append("mailto:");
			//Toアドレス
			sb.Append("?to=" + System.Web.HttpUtility.UrlEncode(toAddr, encoding).Replace("+", "%20"));

			//題名
			if (subject != "")
			{
				// Empty optional fields are left out entirely, so the URL carries only the headers
				// that were given.
				sb.Append("&subject=" + System.Web.HttpUtility.UrlEncode(subject, encoding).Replace("+", "%20"));
			}

			//本文
			if (body != "")
			{
				sb.Append("&body=" + System.Web.HttpUtility.UrlEncode(body, encoding).Replace("+", "%20"));
			}

			//ccアドレス
			if (ccAddr != "")
			{
				sb.Append("&cc=" + System.Web.HttpUtility.UrlEncode(ccAddr, encoding).Replace("+", "%20"));
			}

			//bccアドレス
			if (bccAddr != "")
			{
				sb.Append("&bcc=" + System.Web.HttpUtility.UrlEncode(bccAddr, encoding).Replace("+", "%20"));
			}

			// Returns the assembled URL; with only an address, the result is just the "to" part.
			return sb.ToString();
		}

		/// <summary>
		/// 複数文字くくりの列挙型
		/// </summary>
		public enum CharcterWidth
		{
			/// <summary>半角文字単位</summary>
			Default = 1,
			/// <summary>半角文字単位</summary>
			Single = 1,
			/// <summary>全角文字単位</summary>
			Double = 2,
			/// <summary>底本と全角単位の記号用</summary>
			All = 3
		}

	}
}
