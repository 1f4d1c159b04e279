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
using OBVITIX.Database;
using OBVITIX.Web.Auth.Model;

namespace OBVITIX.Web.Auth.Model
{
    /// <summary>
    /// AuthAutoLoginEntity 行データクラス
    /// </summary>
    [Serializable]
    public class AuthAutoLoginEntity : AuthAutoLoginTableRow, ICloneable
    {
        #region constructors and destructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AuthAutoLoginEntity()
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// クローン
        /// </summary>
        public override Object Clone()
        {
            // Builds a fresh entity rather than a base row, so the clone keeps the derived type.
            // It then fills the entity through CopyFrom, so the copy carries all five column
            // values of this instance.
            AuthAutoLoginEntity source = new AuthAutoLoginEntity();
            // Here `this` is statically an AuthAutoLoginEntity, so the entity overload of CopyFrom
            // is chosen. That overload forwards to the row-level copy.
            source.CopyFrom(this);
            return source;
        }

        /// <summary>
        /// データのコピー
        /// </summary>
        /// <param name="source">コピー元</param>
        public virtual void CopyFrom(AuthAutoLoginEntity source)
        {
            // The entity declares no fields of its own, so the row-level copy of the five
            // properties is the whole copy. Values are assigned by reference, so ExpireDate ends
            // up holding the same object as the source.
            base.CopyFrom(source);
        }

        #endregion

    }

}
