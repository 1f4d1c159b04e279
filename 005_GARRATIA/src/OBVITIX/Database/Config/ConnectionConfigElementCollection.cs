/*
 * Typed collection of connection configuration entries, keyed by each entry's Name, with a
 * ConnectionConfigElement created whenever the configuration system reads a child element. It
 * offers lookups by index or by name, and add, remove and clear operations that forward to the
 * base collection.
 */
using System.Configuration;

namespace OBVITIX.Database.Config {
	public class ConnectionConfigElementCollection : ConfigurationElementCollection {
		public ConnectionConfigElementCollection() {
		} //ctor   

		public override ConfigurationElementCollectionType CollectionType {
			get {
				// AddRemoveClearMap lets configuration files use add, remove and clear elements to
				// edit the list.
				return ConfigurationElementCollectionType.AddRemoveClearMap;
			}
		} //CollectionType   

		protected override ConfigurationElement CreateNewElement() {
			return new ConnectionConfigElement();
		} //CreateNewElement   

		protected override object GetElementKey(ConfigurationElement element) {
			return ( (ConnectionConfigElement)element ).Name;
		} //GetElementKey   

		public new int Count {
			get {
				return base.Count;
			}
		} //Count   

		public ConnectionConfigElement this[int index] {
			get {
				return (ConnectionConfigElement)BaseGet(index);
			}
			set {
				// Setting an index replaces any entry already at that position instead of shifting
				// it.
				if (BaseGet(index) != null) { BaseRemoveAt(index); }
				BaseAdd(index, value);
			}
		} //this[int]   

		public new ConnectionConfigElement this[string Name] {
			get {
				return (ConnectionConfigElement)BaseGet(Name);
			}
		} //this[Name]   

		public new string AddElementName {
			get { return base.AddElementName; }
			set { base.AddElementName = value; }
		} //AddElementName   

		public new string ClearElementName {
			get { return base.ClearElementName; }
			set { base.ClearElementName = value; }
		} //ClearElementName   

		public new string RemoveElementName {
			get { return base.RemoveElementName; }
		} //RemoveElementName   

		public int IndexOf(ConnectionConfigElement cfg) {
			return BaseIndexOf(cfg);
		} //IndexOf   

		public void Add(ConnectionConfigElement cfg) {
			BaseAdd(cfg);
		} //Add   

		protected override void BaseAdd(ConfigurationElement element) {
			// Passing false means that adding an entry whose Name already exists does not raise an
			// error.
			BaseAdd(element, false);
		} //BaseAdd   

		public void Remove(ConnectionConfigElement cfg) {
			// Removes by Name, and only when this exact entry is found in the collection.
			if (BaseIndexOf(cfg) >= 0)
				BaseRemove(cfg.Name);
		} //Remove   

		public void RemoveAt(int index) {
			BaseRemoveAt(index);
		} //RemoveAt   

		public new void Remove(string name) {
			BaseRemove(name);
		} //Remove   

		public void Clear() {
			BaseClear();
		} //Clear    

	}
}
