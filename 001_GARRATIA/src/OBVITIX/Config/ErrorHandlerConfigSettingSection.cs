namespace OBVITIX.Config {
    using System;


    using System.Configuration;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;


    /// <summary>
    /// ConfigurationSettingSection を使用した
    ///       、app.config で使用するカスタム構成セクション
    /// </summary>
    public class ErrorHandlerConfigSettingSection : ConfigurationSection {
		public ErrorHandlerConfigSettingSection() { }


		/// <summary>
		/// The collection is bound to the empty name as the default collection, so add, remove and
		/// clear elements sit directly inside the section element.
		/// </summary>
		[ConfigurationCollection(typeof(ErrorHandlerConfigSettingCollection),
			AddItemName = "add",
			ClearItemsName = "clear",
			RemoveItemName = "remove")]

		[ConfigurationProperty("", IsDefaultCollection = true)]
		public ErrorHandlerConfigSettingCollection ErrorHandlerConfigs {
			get { return (ErrorHandlerConfigSettingCollection)base[""]; }
		}
	}

	/// <summary>
		/// ConfigurationElementCollection を使用した、
		/// カスタム コンフィグレーション セクション用のカスタム コレクション。
		/// </summary>
	public class ErrorHandlerConfigSettingCollection
		: ConfigurationElementCollection {
		public ErrorHandlerConfigSettingCollection() : base() {
		}

		/// <summary>
		/// コレクションの種類を取得します。
		/// </summary>
		public override ConfigurationElementCollectionType CollectionType {
			get {
				// AddRemoveClearMap lets a config file take entries from parent configuration and
				// change them with remove and clear.
				return ConfigurationElementCollectionType.AddRemoveClearMap;
			}
		}


		/// <summary>
		/// 格納する ConfigurationElement オブジェクトを作成します。 
		/// </summary>
		/// <returns>生成する新しい要素。</returns>
		protected override ConfigurationElement CreateNewElement() {
			return new ErrorHandlerConfigSettingElement();
		}

		/// <summary>
		/// 指定した構成要素のキーを取得します。
		/// </summary>
		/// <param name="element">
		/// <see cref="T:System.Configuration.ConfigurationElement"/> 
		/// からの <see cref="T:System.Object"/>。 
		/// </param>
		/// <returns>
		/// <see cref="T:System.Object"/> は、指定した 
		/// <see cref="T:System.Configuration.ConfigurationElement"/> 
		/// に一意に対応するキーとして機能します。 
		/// コレクションにインデクサが実装されている場合は、その同じ 
		/// <see cref="T:System.Object"/> をインデクサの返されたオブジェクトの
		/// プロパティ値として使用できます。このコレクション型では、 
		/// この値は Item の移譲 (プロパティ) 値を返します。
		/// </returns>
		protected override object GetElementKey(ConfigurationElement element) {
			// Elements are keyed by exceptionName, so there is at most one handler entry per
			// exception name.
			return ((ErrorHandlerConfigSettingElement)element).ExceptionName;
		}

		/// <summary>
		/// コレクション内に含まれている要素数を取得します。
		/// </summary>
		public new int Count { get { return base.Count; } }

		/// <summary>
		/// int インデクサに基づいて、要素にアクセスします。 これは 
		/// <see cref="T:System.Configuration.ConfigurationElementCollection"/> 
		/// クラスからの継承に必要なプロパティです。 
		/// </summary>
		/// <returns>プロパティが設定されていない場合は、
		///   <see langword="null"/>。</returns>
		/// <param name="index">
		/// アクセスする要素のインデックス。 
		/// </param>
		public ErrorHandlerConfigSettingElement this[int index] {
			get { return (ErrorHandlerConfigSettingElement)BaseGet(index); }
			set {
				// The old element at the index is removed first so the new one takes its slot
				// instead of pushing it along.
				if (BaseGet(index) != null) {
					BaseRemoveAt(index);
				}
				BaseAdd(index, value);
			}
		}

		/// <summary>
		/// 要素を作成します。その後 <see cref="ErrorHandlerConfigSettingElement"/>
		///  の <see langword="object"/> を返します。
		/// </summary>
		/// <returns>
		/// インデックス 
		/// <see langword="ErrorHandlerConfigSettingElement"/>
		/// の あるいは <see langword="null"/>
		/// </returns>
		/// <param name="ExceptionName">
		/// 返す要素の名前 
		/// </param>
		public new ErrorHandlerConfigSettingElement this[string ExceptionName] {
			// Returns null when no element has that exception name.
			get { return (ErrorHandlerConfigSettingElement)BaseGet(ExceptionName); }
		}

		/// <summary>
		/// 新しい要素を追加するときに XML 属性名を返します。
		/// </summary>
		public new string AddElementName {
			get {
				return base.AddElementName;
			}
			set {
				base.AddElementName = value;
			}
		}

		/// <summary>
		/// 要素を消去するときに XML 属性名を返します。
		/// </summary>
		public new string ClearElementName {
			get {
				return base.ClearElementName;
			}
			set {
				base.ClearElementName = value;
			}
		}

		/// <summary>
		/// 要素を削除するときに XML 属性名を返します。
		/// </summary>
		public new string RemoveElementName {
			get {
				return base.RemoveElementName;
			}
		}

		/// <summary>
		/// 指定した <see cref="ErrorHandlerConfigSettingElement"/>
		/// コレクション内に (存在する場合は) インデックスを返します。
		/// </summary>
		/// <returns>
		/// 要素が存在する場合は、インデックスの 0 から始まる 
		/// コレクション内の <see cref="ErrorHandlerConfigSettingElement"/>
		/// の位置。 
		/// </returns>
		/// <param name="cfg">
		/// 見つける 
		/// <see cref="ErrorHandlerConfigSettingElement"/>。
		/// </param>
		public int IndexOf(ErrorHandlerConfigSettingElement cfg) {
			// Returns -1 when the element is not in the collection.
			return base.BaseIndexOf(cfg);
		}

		/// <summary>
		/// 指定した <see cref="ErrorHandlerConfigSettingElement"/> コレクションに 
		/// 要素を追加します。
		/// </summary>
		/// <param name="cfg">コレクションに追加する要素。</param>
		public void Add(ErrorHandlerConfigSettingElement cfg) {
			BaseAdd(cfg);
		}
		/// <summary>
		/// このコレクションに要素を追加します。 
		/// </summary>
		/// <param name="element">追加する要素。</param>
		protected override void BaseAdd(ConfigurationElement element) {
			// Passing false means adding an element whose exceptionName already exists does not
			// throw.
			BaseAdd(element, false);
		}
		/// <summary>
		/// 指定した <see cref="ErrorHandlerConfigSettingElement"/> コレクションから要素を削除します。
		/// </summary>
		/// <param name="cfg">コレクションから削除する要素。</param>
		public void Remove(ErrorHandlerConfigSettingElement cfg) {
			// Removal goes by the exceptionName key, and only for an element found in the
			// collection; otherwise nothing happens.
			if (BaseIndexOf(cfg) >= 0)
				base.BaseRemove(cfg.ExceptionName);
		}

		/// <summary>
		/// 指定したインデックス位置にある <see cref="ErrorHandlerConfigSettingElement"/> コレクションから
		/// 要素を削除します。
		/// </summary>
		/// <param name="index">削除する要素の位置を示す、0 から始まるインデックス。 </param>
		public void RemoveAt(int index) {
			BaseRemoveAt(index);
		}

		/// <summary>
		/// 名前で指定された <see cref="ErrorHandlerConfigSettingElement"/> 
		///オブジェクトを削除します。
		/// </summary>
		/// <param name="name">コレクションから削除する名前付きの要素。</param>
		public void Remove(string name) {
			BaseRemove(name);
		}

		/// <summary>
		/// コレクションからすべての要素を削除します。
		/// </summary>
		public void Clear() {
			base.BaseClear();
		}
	}

	/// <summary>
		/// カスタム コンフィグレーション セクションでカスタム要素を表すクラス
		/// </summary>
	public class ErrorHandlerConfigSettingElement : ConfigurationElement {

		/// <summary>
		/// 構成要素の名前。 
		/// </summary>
		[ConfigurationProperty("exceptionName", IsRequired = true)]
		public string ExceptionName { get { return (string)base["exceptionName"]; }
			// exceptionName is required, so an add element without it fails when the configuration
			// is loaded.
			set { base["exceptionName"] = value; }
		}

		/// <summary>
		/// 構成要素の値。 
		/// </summary>
		[ConfigurationProperty("handler", DefaultValue = "OBVITIX.ErrorHandler.DefaultErrorHandler")]
		public string Handler { get { return (string)base["handler"]; }
			// When omitted, handler falls back to the DefaultErrorHandler type name.
			set { this["handler"] = value; }
		}
	}
}
