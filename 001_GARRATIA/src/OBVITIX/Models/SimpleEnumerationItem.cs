/*
 * Enumeration entry holding an id, a display name and a default flag; entries can be matched by id
 * and cloned.
 */
using System;
using System.Collections.Generic;

namespace OBVITIX.Models
{
    /// <summary>
    ///  Enumerationのためのシンプルなデータ型です。
    /// </summary>
    public class SimpleEnumerationItem : OBVITIX.Models.IEnumerationItem , System.ICloneable
    {
        private object _id;
        public object Id {
            get { return this._id; }
            set { this._id = value; }
        }

        private string _name;
        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        private bool _isDefault;
        public bool IsDefault
        {
            get { return this._isDefault; }
            set { this._isDefault = value; }
        }

        public SimpleEnumerationItem(object id, string name)
        {
            _id = id;
            _name = name;
            _isDefault = false;
        }

        public SimpleEnumerationItem(object id, string name, bool isDefault)
        {
            _id = id;
            _name = name;
            _isDefault = isDefault;
        }

        /// <summary>
        /// idが同じであるかどうかを評価します。
        /// idがnullの時、または、idの比較に失敗した場合はfalseを返します。
        /// </summary>
        public bool idEqualsTo(object targetId)
        {
            // A null on either side never matches, even null against null.
            if (this._id == null) return false;
            if (targetId == null) return false;

            // Comparer.Default orders values through IComparable, so the two ids must be
            // comparable to each other; strings compare using the current culture. Example: ids 3
            // and 3 compare as 0 and match.
            int comparison = System.Collections.Comparer.Default.Compare(this._id, targetId);

            return (comparison == 0 ? true : false);
        }

        public Object Clone()
        {
            // The clone shares the same Id object; only the item wrapper is new.
            return new SimpleEnumerationItem(this.Id, this.Name, this.IsDefault);
        }

    }
}
