/*
 * Holds a user's identity and a list of role names, and answers IsInRole by looking for an exact
 * match in that list. Both values are plain settable fields; a new instance has a null identity
 * and an empty role list, so every role check returns false until roles are added.
 */
using System.Collections.Generic;
using System.Security.Principal;


namespace OBVITIX.Auth
{
    public class Principal : IPrincipal
    {
        private IIdentity identity;
        private List<string> roles;

        #region プロパティ

        /// <summary>
        /// ユーザの認証オブジェクトを取得設定する
        /// </summary>
        public IIdentity Identity
        {
            get { return identity; }
            set { identity = value; }
        }

        /// <summary>
        /// ユーザが所属する役割を取得設定する
        /// </summary>
        public List<string> Roles
        {
            get { return roles; }
            set { roles = value; }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// 新しいリソースプリンシパルのインスタンスを作成する
        /// </summary>
        public Principal()
        {
            identity = null;
            roles = new List<string>();
        }
        #endregion

        #region メソッド
        /// <summary>
        /// プリンシパルが指定された役割を満たしているかどうかを判別する
        /// </summary>
        /// <param name="role">チェック対象のロール</param>
        /// <returns>プリンシパルが指定された役割を満たしている場合はtrue</returns>
        public bool IsInRole(string role)
        {
            // string == compares ordinally and case-sensitively, so "Admin" does not match
            // "admin".
            return roles.Exists(delegate(string r)
            {
                return r == role;
            });
        }
        #endregion
    }
}
