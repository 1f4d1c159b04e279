// --------------------------------------------------------------------------------------------------
// AuthAutoLoginTableDef.cs
//
//   ATTENTION !!!!
//   このソースコードファイルは自動作成されたファイルです。変更可能ですが、
//   再構築されたときは上書きされて、すべての変更は消えます。
// --------------------------------------------------------------------------------------------------
using System;
using System.Data.SqlTypes;
using System.Security.Authentication;
using OBVITIX.Auth;
using OBVITIX.Util;
using OBVITIX.Web.Auth.Model;

namespace OBVITIX.Web.Auth.Model
{
    /// <summary>
    /// AuthAutoLoginTableRow 行データクラス
    /// </summary>
    [Serializable]
    public class AuthAutoLoginTableRow : OBVITIX.Models.Entity, ICloneable
    {
        #region fields

        /// <summary>
        /// ログインID
        /// </summary>
        protected string _LoginId;

        /// <summary>
        /// ランダムキー
        /// </summary>
        protected string _RandomKey;

        /// <summary>
        /// 認証対象のデータタイプ
        /// </summary>
        protected string _IdentityDataType;

        /// <summary>
        /// 認証対象のデータ
        /// </summary>
        protected string _IdentityData;

        /// <summary>
        /// 有効期限
        /// </summary>
        protected object _ExpireDate;

        #endregion

        #region constructors and destructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AuthAutoLoginTableRow()
        {
            // Every text column starts as an empty string rather than null. An unset row therefore
            // gives "" from GetValue and from the properties.
            _LoginId = "";
            _RandomKey = "";
            _IdentityDataType = "";
            _IdentityData = "";
            // Null means no expiry has been set. The field is typed object so it can hold null as
            // well as whatever DateUtil.DateValue returns.
            _ExpireDate = null;
        }

        #endregion

        #region properties

        /// <summary>
        /// ログインIDプロパティ
        /// </summary>
        public string LoginId
        {
            // Plain accessors with no checks. Unlike SetValue, the setters store exactly what they
            // are given, including null.
            get
            {
                return _LoginId;
            }
            set
            {
                _LoginId = value;
            }
        }

        /// <summary>
        /// ランダムキープロパティ
        /// </summary>
        public string RandomKey
        {
            get
            {
                return _RandomKey;
            }
            set
            {
                _RandomKey = value;
            }
        }

        /// <summary>
        /// 認証対象のデータタイププロパティ
        /// </summary>
        public string IdentityDataType
        {
            get
            {
                return _IdentityDataType;
            }
            set
            {
                _IdentityDataType = value;
            }
        }

        /// <summary>
        /// 認証対象のデータプロパティ
        /// </summary>
        public string IdentityData
        {
            get
            {
                return _IdentityData;
            }
            set
            {
                _IdentityData = value;
            }
        }

        /// <summary>
        /// 有効期限プロパティ
        /// </summary>
        public object ExpireDate
        {
            // The setter accepts any object, while SetValue always routes expire_date through
            // DateUtil.DateValue. Code reading ExpireDate must therefore handle null and check the
            // type itself.
            get
            {
                return _ExpireDate;
            }
            set
            {
                _ExpireDate = value;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// データ列レコードからフィールド変数に値をセットするメソッド
        /// </summary>
        ///<param name="name">列名</param>
        ///<param name="value">値</param>
        public override void SetValue(string name, Object value)
        {
            // Maps a column name to its field using exact, case-sensitive matches. Each test runs
            // without else, but at most one can match. A name outside these five is ignored and
            // leaves the row unchanged. Text columns are normalised through
            // StringUtil.StringValue.
            if (name == "login_id") _LoginId = OBVITIX.Util.StringUtil.StringValue(value);
            if (name == "random_key") _RandomKey = OBVITIX.Util.StringUtil.StringValue(value);
            if (name == "identity_data_type") _IdentityDataType = OBVITIX.Util.StringUtil.StringValue(value);
            if (name == "identity_data") _IdentityData = OBVITIX.Util.StringUtil.StringValue(value);
            // The expiry column is converted by DateUtil.DateValue, so the stored object is that
            // helper's result rather than the raw column value.
            if (name == "expire_date") _ExpireDate = OBVITIX.Util.DateUtil.DateValue(value);
        }

        /// <summary>
        /// フィールド変数から値を読み取るメソッド
        /// </summary>
        ///<param name="name">列名</param>
        public override Object GetValue(string name)
        {
            // The read-side counterpart of SetValue, using the same five column names. It returns
            // the stored field as is.
            if (name == "login_id") return _LoginId;
            if (name == "random_key") return _RandomKey;
            if (name == "identity_data_type") return _IdentityDataType;
            if (name == "identity_data") return _IdentityData;
            if (name == "expire_date") return _ExpireDate;
            // An unknown name, or a known one in another case such as "LOGIN_ID", returns null.
            // That result looks the same as a row whose expiry is unset.
            return null;
        }

        /// <summary>
        /// クローン
        /// </summary>
        public virtual Object Clone()
        {
            // Creates an instance of the base row type. AuthAutoLoginEntity overrides Clone so
            // that its copies keep the derived type.
            AuthAutoLoginTableRow source = new AuthAutoLoginTableRow();
            source.CopyFrom(this);
            return source;
        }

        /// <summary>
        /// データのコピー
        /// </summary>
        /// <param name="source">コピー元</param>
        public virtual void CopyFrom(AuthAutoLoginTableRow source)
        {
            // Copies all five values through the properties, in an order that does not matter
            // because they are independent. A null source throws a NullReferenceException before
            // anything is assigned.
            this.LoginId = source.LoginId;
            this.RandomKey = source.RandomKey;
            this.IdentityDataType = source.IdentityDataType;
            this.IdentityData = source.IdentityData;
            this.ExpireDate = source.ExpireDate;
        }

        #endregion
    }
}
