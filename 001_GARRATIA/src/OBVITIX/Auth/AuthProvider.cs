/*
 * Base for login handling: a subclass supplies credential checking and identity loading, while the
 * stored identity lives in an AuthStorage object created from the configuration. Init must run
 * first, since it sets config and storage, which the other members read. Authenticate checks the
 * password, then loads and saves an Identity. GetIdentity, IsAuthenticated, Logout,
 * RefreshIdentity and Invalidate all defer to that storage. Hash builds a password hasher from the
 * same configuration on each call.
 */
using System;
using OBVITIX.Util;
using OBVITIX.ErrorHandler;

namespace OBVITIX.Auth
{
    /// <summary>
    /// 認証情報を提供するAPI
    /// </summary>
    public abstract class AuthProvider
    {
        /// <summary>
        /// Set only by Init; Hash reads its hash method, encoding and salt length from here.
        /// </summary>
        protected AuthConfigSection config;
        protected AuthStorage storage;

        /// <summary>
        /// Identityの作成読込を行う。
        /// <para>AuthenticateメソッドではVerifyCredentialを呼出、
        /// 検証OKとなった場合、本メソッドによる認証情報作成となる。</para>
        /// </summary>
        /// <param name="loginId">ログインID</param>
        /// <returns>認証情報</returns>
        protected abstract Identity LoadIdentity(String loginId);

        /// <summary>
        /// パスワードの検証を行う、このメソッドは認証を行うメソッドから呼ばれる。
        /// </summary>
        /// <param name="loginId">ログインID</param>
        /// <param name="password">パスワード</param>
        /// <returns>検証結果</returns>
        protected abstract bool VerifyCredential(String loginId, String password);

        #region コンストラクタ

        public AuthProvider()
            : base()
        {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 最初の初期化処理
        /// </summary>
        /// <param name="config">認証情報構成設定情報</param>
        internal void Init(AuthConfigSection config)
        {
            this.config = config;
            // The storage type is named by config.StorageClass, so the configuration decides which
            // storage is used, not this class.
            this.storage = (AuthStorage)ClassLoader.CreateInstance(config.StorageClass, "");

            // The storage gets the configuration before its Init call so that Init can already
            // read it.
            this.storage.config = config;
            this.storage.Init();
        }

        /// <summary>
        /// 認証行う
        /// </summary>
        /// <param name="loginId">ログインID</param>
        /// <param name="password">パスワード</param>
        /// <returns>結果</returns>
        public virtual bool Authenticate(String loginId, String password)
        {
            // On a failed check nothing is loaded or saved, so an identity stored earlier stays as
            // it was.
            if (this.VerifyCredential(loginId, password))
            {
                Identity identity = LoadIdentity(loginId);
                this.storage.SaveIdentity(identity);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Identityの取得
        /// <para>AuthenticateによりSaveIdentityにて保存されたIdentity</para>
        /// </summary>
        /// <returns>Identity</returns>
        public Identity GetIdentity()
        {
            return storage.GetIdentity();
        }

        /// <summary>
        /// 認証チェック
        /// </summary>
        /// <returns>認証情報</returns>
        public bool IsAuthenticated()
        {
            return storage.IsAuthenticated();
        }

        /// <summary>
        /// パスワードハッシュ算出
        /// </summary>
        /// <param name="s">文字列</param>
        /// <returns>ハッシュ</returns>
        public String Hash(String s)
        {
            AbstractPasswordHash passwordHash = AbstractPasswordHash.GetInstance(config.HashMethod, config.Encode, config.SaltLength);
            return passwordHash.CreateHash(s);
        }

        /// <summary>
        /// ログアウト
        /// </summary>
        public virtual void Logout()
        {
            storage.RemoveIdentity();
        }

        /// <summary>
        /// idの更新
        /// </summary>
        public virtual void RefreshIdentity()
        {
            // Refresh works only on an identity already in storage; with none it returns without
            // loading anything.
            Identity identity = GetIdentity();
            if (identity == null)
            {
                return;
            }
            // User.Name is passed where LoadIdentity expects a login ID, so the two must match for
            // the refresh to reload the same user.
            Identity newId = LoadIdentity(identity.User.Name);
            this.storage.SaveIdentity(newId);
        }

        /// <summary>
        /// 認証情報引破棄
        /// </summary>
        public void Invalidate(String loginId)
        {
            this.storage.Invalidate(loginId);
        }

        #endregion
    }
}
