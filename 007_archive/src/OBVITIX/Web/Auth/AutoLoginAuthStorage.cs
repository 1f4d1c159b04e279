/*
 * Keeps a logged-in Identity across sessions by pairing a random key in a cookie with a database
 * row that holds the identity as XML and an expiry date. Lookups try the session first and fall
 * back to the cookie key. A hit from the cookie rotates the key and puts the identity back into
 * the session. Init must run before any other call, because it reads the options and creates the
 * connection that the public methods open and close around their work. Invalidate deletes a user's
 * rows and records the name in a static list shared by every instance, which the session lookup
 * then consumes.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.IO;
using System.Xml.Serialization;

using OBVITIX.Util;
using OBVITIX.Auth;

using OBVITIX.Web.Auth.Model;
using OBVITIX.Database;
using OBVITIX.Database.TableCommand;
using OBVITIX.Log;
using OBVITIX.ErrorHandler;

namespace OBVITIX.Web.Auth
{
    public class AutoLoginAuthStorage : AuthStorage
    {
        static Logger logger = LoggerFactory.GetLogger("OBVITIX.debug", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name);

        #region Field
        /// <summary>
        /// デフォルトのログイン維持期間
        /// </summary>
        private const int DEFAULT_EXPIRES = 7;
        /// <summary>
        /// デフォルトのチケットドメイン
        /// </summary>
        private const string DEFAULT_TICKET_COOKIE_DOMAIN = "";
        /// <summary>
        /// デフォルトのチケットCookie名
        /// </summary>
        private const string DEFAULT_TICKET_COOKIE_NAME = "AUTO_LOGIN";
        /// <summary>
        /// デフォルトのテーブル名
        /// </summary>
        private const string DEFAULT_AUTO_LOGIN_TABLE_NAME = "auth_auto_login";

        /// <summary>
        /// 自動ログイン有効日数
        /// </summary>
        private int expires;
        /// <summary>
        /// チケットクッキー名
        /// </summary>
        private string ticketCookieName;
        /// <summary>
        /// チケットクッキードメイン
        /// </summary>
        private string ticketCookieDomain;

        /// <summary>
        /// Connection name taken from config.Connection, unless the autoLoginConnection option
        /// overrides it in Init.
        /// </summary>
        private string autoLoginConnectionName;

        /// <summary>
        /// Stays null until Init runs. The public methods call Open on it, so calling them before
        /// Init throws on the null reference.
        /// </summary>
        private Connection connection = null;

        /// <summary>
        /// Guards invalidUsers, which is static and therefore shared by every instance and request
        /// in the process.
        /// </summary>
        private static object lockThis = new object();

        /// <summary>
        /// Login ids passed to Invalidate whose session identities are still to be dropped.
        /// IsInvalid removes one entry per match, so each call to Invalidate forces out at most one
        /// session.
        /// </summary>
        private static List<string> invalidUsers;
        #endregion

        #region Constructor
        public AutoLoginAuthStorage()
        {
            this.connection = null;
        }
        #endregion

        #region Method
        /// <summary>
        /// ログインしているユーザのIdentityを返します
        /// </summary>
        /// <returns>ログインしているユーザのIdentity</returns>
        public override Identity GetIdentity()
        {
            logger.Log(LogLevel.DEBUG, null, System.Reflection.MethodBase.GetCurrentMethod().Name, "start");
            // The connection is opened because the lookup may read and write the auto-login table
            // when it restores an identity from the cookie.
            this.connection.Open();
            try
            {
                HttpContext context = HttpContext.Current;

                Identity result = this.GetIdentityFromContext(context);
                return result;
            } 
            finally
            {
                this.connection.Close();
                logger.Log(LogLevel.DEBUG, null, System.Reflection.MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        /// <summary>
        /// ログイン認証状態を返します
        /// </summary>
        /// <returns>ログイン認証状態</returns>
        public override bool IsAuthenticated()
        {
            logger.Log(LogLevel.DEBUG, null, System.Reflection.MethodBase.GetCurrentMethod().Name, "start");
            this.connection.Open();
            try
            {
                HttpContext context = HttpContext.Current;

                // This is the same lookup GetIdentity uses, so a cookie-based restore here also
                // rotates the key and fills the session.
                Identity result = this.GetIdentityFromContext(context);
                return (result != null);
            }
            finally
            {
                this.connection.Close();
                logger.Log(LogLevel.DEBUG, null, System.Reflection.MethodBase.GetCurrentMethod().Name, "end");
            }
        }

        /// <summary>
        /// 指定したIdentityを保存します
        /// </summary>
        /// <param name="identity">Identity</param>
        public override void SaveIdentity(Identity identity)
        {
            this.connection.Open();
            try
            {
                HttpContext context = HttpContext.Current;

                // Any existing ticket is replaced, so saving while a ticket cookie is present
                // deletes the old row first.
                this.SaveIdentityToContext(context, identity);
            }
            finally
            {
                this.connection.Close();
            }
        }

        /// <summary>
        /// Returns null when neither the session nor a valid, unexpired ticket row yields an
        /// identity.
        /// </summary>
        private Identity GetIdentityFromContext(HttpContext context)
        {
            Identity identity;

            // セッションにIdentityがあれば、それを返す
            if (context.Session[this.config.sessionName] != null)
            {
                identity = (Identity)context.Session[this.config.sessionName];
                // A name recorded by Invalidate forces this session out once. The entry is
                // consumed, so a second session with the same name is kept unless Invalidate is
                // called again.
                if (this.IsInvalid(identity.Name))
                {
                    context.Session.Remove(this.config.sessionName);
                    return null;
                }
                return identity;
            }

            // ticket確認
            HttpCookie ticketCookie = context.Request.Cookies[this.ticketCookieName];
            if (ticketCookie == null)
            {
                return null;
            }

            // ticket存在したら、それで保存された情報からidentityを復元する
            identity = GetAutoLogin(ticketCookie.Value, DateTime.Now);
            if (identity == null)
            {
                // 期限切れなりなんなりでticketが無ければ終了
                return null;
            }

            // 見つかったら、セッションに保存（逆の場合は発生しない）
            if (identity != null)
            {
                // Storing the identity rotates the ticket: the key just used is deleted and a new
                // key and cookie are issued, so each cookie key restores a session only once.
                this.SaveIdentityToContext(context, identity);
            }

            logger.Debug(null, System.Reflection.MethodBase.GetCurrentMethod().Name, "end");
            return identity;
        }

        /// <summary>
        /// The old key is read from the request cookie before the new cookie is written to the
        /// response. The new row is inserted before the cookie that carries its key is sent.
        /// </summary>
        private void SaveIdentityToContext(HttpContext context, Identity identity)
        {
            // 古いticketを取得して削除
            string randomKey = GetTicket(context);
            if (!string.IsNullOrEmpty(randomKey))
            {
                RemoveOldAutoLogin(randomKey);
            }

            //新しいticketを作る
            randomKey = GenerateRandomeKey();

            DateTime expireDate = NewExpireDate();
            //新しいticketを保存
            SaveAutoLogin(randomKey, identity, expireDate);
            SaveTicket(context, randomKey, expireDate);

            //新しいidentityをセッションに保存
            context.Session[this.config.sessionName] = identity;
        }

        /// <summary>
        /// Identityを削除します
        /// </summary>
        public override void RemoveIdentity()
        {
            this.connection.Open();
            try
            {
                // セッション
                string sessionName = this.config.sessionName;
                HttpContext context = HttpContext.Current;
                Identity identity = (Identity)context.Session[sessionName];
                if (identity != null)
                {
                    context.Session.Remove(sessionName);
                }

                // auth_auto_loginのレコード削除
                string ticket = GetTicket(context);
                // The session is cleared even when no ticket cookie exists. In that case the
                // method returns before touching the table or the cookie.
                if (string.IsNullOrEmpty(ticket))
                    return;
                // The row is looked up only to get the login id for the delete. If the row is
                // missing or expired, nothing is deleted, but the cookie is still cleared.
                identity = GetAutoLogin(ticket, DateTime.Now);
                if (identity != null)
                {
                    RemoveAutoLogin(ticket, identity.Name);
                }

                //Ticketを削除
                RemoveTicketCookie(context);
            }
            finally
            {
                this.connection.Close();
            }
        }

        /// <summary>
        /// Options arrive as "key=value" pairs separated by ';'. For example,
        /// "expires=30;ticketCookieName=AL" sets a 30-day period and a cookie named AL. Unknown
        /// keys are ignored, and keys that are absent keep the defaults set just above.
        /// </summary>
        public override void Init()
        {
            this.expires = DEFAULT_EXPIRES;
            this.ticketCookieName = DEFAULT_TICKET_COOKIE_NAME;
            this.ticketCookieDomain = DEFAULT_TICKET_COOKIE_DOMAIN;
            this.autoLoginConnectionName = this.config.Connection;

            string[] splitted = this.config.Option.Split(';');
            foreach (string item in splitted)
            {
                string[] opt = item.Split('=');
                if (opt[0] == "expires")
                {
                    this.expires = OBVITIX.Util.NumberUtil.Value<int>(opt[1]);
                }
                else if (opt[0] == "ticketCookieName")
                {
                    this.ticketCookieName = StringUtil.StringValue(opt[1]);
                }
                else if (opt[0] == "ticketCookieDomain")
                {
                    this.ticketCookieDomain = StringUtil.StringValue(opt[1]);
                }
                else if (opt[0] == "autoLoginConnection")
                {
                    this.autoLoginConnectionName = StringUtil.StringValue(opt[1]);
                }
            }

            // Must come after the option loop, so that an autoLoginConnection option decides which
            // connection is used.
            this.connection = ConnectionFactory.GetConnectionByName(new NullUser(), new string[] { this.autoLoginConnectionName });
        }

        /// <summary>
        /// Matches rows on the key and on an ExpireDate later than expireDate, takes the first row,
        /// and deserializes its IdentityData as Identity XML. Connection errors are logged and then
        /// rethrown to the caller.
        /// </summary>
        private Identity GetAutoLogin(string randomKey, DateTime expireDate)
        {
            try
            {
                AuthAutoLoginProperty props = new AuthAutoLoginProperty();
                AuthAutoLoginAccess access = new AuthAutoLoginAccess(this.connection);
                ComplexCondition wheres = new ComplexCondition();
                wheres.AddCondition(new ColumnValueCondition(props.RandomKey, randomKey, "="));
                wheres.AddCondition("AND", new ColumnValueCondition(props.ExpireDate, expireDate, ">"));
                List<AuthAutoLoginEntity> list = access.GetList(wheres, null);
                if (list.Count == 0)
                    return null;
                AuthAutoLoginEntity entity = list[0];

                string userData = entity.IdentityData;

                XmlSerializer xml = new XmlSerializer(typeof(Identity));
                Identity identity = (Identity)xml.Deserialize(new StringReader(userData));
                return identity;
            }
            catch (ConnectionException e)
            {
                ErrorMessageBuilder builder = ErrorMessageBuilderFactory.GetInstance(e, null);
                builder.WriteLog();
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Inserts the new row, then deletes that user's rows that are already past expiry, so the
        /// table is trimmed on every save.
        /// </summary>
        private void SaveAutoLogin(string randomKey, Identity identity, DateTime expireDate)
        {
            try
            {
                AuthAutoLoginEntity record = this.CreateAutoLogin(randomKey, identity, expireDate);
                AuthAutoLoginTableAccess access = new AuthAutoLoginTableAccess(this.connection);
                access.Insert(record);

                this.RemoveExpiredAutoLogin(identity.Name);
            }
            catch (ConnectionException e)
            {
                ErrorMessageBuilder builder = ErrorMessageBuilderFactory.GetInstance(e, null);
                builder.WriteLog();
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Deletes by login id and key together, then purges the user's expired rows.
        /// </summary>
        private void RemoveAutoLogin(string randomKey, string loginId)
        {
            try
            {
                AuthAutoLoginEntity record = new AuthAutoLoginEntity();
                record.LoginId = loginId;
                record.RandomKey = randomKey;
                AuthAutoLoginTableAccess access = new AuthAutoLoginTableAccess(this.connection);
                access.Delete(record);

                this.RemoveExpiredAutoLogin(loginId);
            }
            catch (ConnectionException e)
            {
                ErrorMessageBuilder builder = ErrorMessageBuilderFactory.GetInstance(e, null);
                builder.WriteLog();
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Builds a DELETE against the default table name; Init has no option that changes the
        /// table.
        /// </summary>
        private void RemoveExpiredAutoLogin(string loginId)
        {
            TableDeleteCommand cmd = new TableDeleteCommand(AutoLoginAuthStorage.DEFAULT_AUTO_LOGIN_TABLE_NAME);
            AuthAutoLoginProperty props = new AuthAutoLoginProperty();
            cmd.AddWhere(new ColumnValueCondition(props.LoginId, loginId, "="));
            cmd.AddWhereAnd(new ColumnValueCondition(props.ExpireDate, DateTime.Now, "<"));
            connection.ExecuteUpdate(cmd.GetCommand());
        }

        /// <summary>
        /// Removes the row for one key regardless of owner or expiry. It is used when a ticket is
        /// replaced.
        /// </summary>
        private void RemoveOldAutoLogin(string randomKey)
        {
            TableDeleteCommand cmd = new TableDeleteCommand(AutoLoginAuthStorage.DEFAULT_AUTO_LOGIN_TABLE_NAME);
            AuthAutoLoginProperty props = new AuthAutoLoginProperty();
            cmd.AddWhere(new ColumnValueCondition(props.RandomKey, randomKey, "="));
            connection.ExecuteUpdate(cmd.GetCommand());
        }

        private AuthAutoLoginEntity CreateAutoLogin(string randomKey, Identity identity, DateTime expireDate)
        {
            return new AuthAutoLoginEntity
                {
                    LoginId = identity.Name,
                    RandomKey = randomKey,
                    IdentityData = this.SerializeUserData(identity),
                    ExpireDate = expireDate
                };
        }

        /// <summary>
        /// With expires at 7, the date is now plus 7 days. With expires at 0, it is now plus 1 day,
        /// so the row still outlives the current request.
        /// </summary>
        private DateTime NewExpireDate()
        {
            DateTime expireDate = DateTime.Now.AddDays(this.expires);
            if (this.expires == 0)
                expireDate = expireDate.AddDays(1);
            return expireDate;
        }

        private string GetTicket(HttpContext context)
        {
            HttpCookie ticketCookie = context.Request.Cookies[this.ticketCookieName];
            if (ticketCookie == null)
                return "";
            return ticketCookie.Value;
        }

        /// <summary>
        /// With expires at 0 the cookie gets no Expires, so it lasts only for the browser session,
        /// even though its row stays valid for a day.
        /// </summary>
        private void SaveTicket(HttpContext context, string randomKey, DateTime expireDate)
        {
            HttpCookie ticketCookie = new HttpCookie(this.ticketCookieName);
            if (this.expires > 0)
                ticketCookie.Expires = expireDate;
            if (this.ticketCookieDomain != "")
                ticketCookie.Domain = this.ticketCookieDomain;
            ticketCookie.Value = randomKey;
            context.Response.Cookies.Add(ticketCookie);
        }

        /// <summary>
        /// An expiry in the past makes the browser discard the cookie. The domain is set the same
        /// way as in SaveTicket, so the cookie written here replaces the saved one.
        /// </summary>
        private void RemoveTicketCookie(HttpContext context)
        {
            HttpCookie ticketCookie = new HttpCookie(this.ticketCookieName);
            ticketCookie.Expires = DateTime.Now.AddDays(-1);
            if (this.ticketCookieDomain != "")
                ticketCookie.Domain = this.ticketCookieDomain;
            ticketCookie.Value = "";
            context.Response.Cookies.Add(ticketCookie);
        }

        private Principal DeserializeUserData(string principalData)
        {
            StringReader stringReader = new StringReader(principalData);

            XmlSerializer xml = new XmlSerializer(typeof(Principal));
            Principal principal = (Principal)xml.Deserialize(stringReader);
            stringReader.Close();
            return principal;
        }

        /// <summary>
        /// Serializes with the runtime type, so a subclass of Identity is written with its own
        /// members.
        /// </summary>
        private string SerializeUserData(Identity identity)
        {
            StringWriter stringWriter = new StringWriter();
            XmlSerializer xml = new XmlSerializer(identity.GetType());
            xml.Serialize(stringWriter, identity);
            stringWriter.Close();

            return stringWriter.ToString();
        }

        private string GenerateRandomeKey()
        {
            return StringUtil.GenerateRandomKey();
        }

        /// <summary>
        /// Deletes every auto-login row for the user, expired or not, then records the name so that
        /// an identity cached in a session is dropped on its next lookup.
        /// </summary>
        public override void Invalidate(string loginId)
        {
            try
            {
                this.connection.Open();
                TableDeleteCommand cmd = new TableDeleteCommand(AutoLoginAuthStorage.DEFAULT_AUTO_LOGIN_TABLE_NAME);
                AuthAutoLoginProperty prop = new AuthAutoLoginProperty();
                cmd.AddWhere(new ColumnValueCondition(prop.LoginId, loginId, "="));
                this.connection.ExecuteUpdate(cmd.GetCommand());

                lock (lockThis)
                {
                    if (invalidUsers == null)
                    {
                        invalidUsers = new List<string>();
                    }
                    invalidUsers.Add(loginId);
                }
            }
            catch (ConnectionException e)
            {
                ErrorMessageBuilder builder = ErrorMessageBuilderFactory.GetInstance(e, null);
                builder.WriteLog();
                throw;
            }
            finally
            {
                this.connection.Close();
            }
        }

        /// <summary>
        /// Returns true and removes one matching entry when the name is recorded. Repeated calls to
        /// Invalidate for the same name leave one entry each.
        /// </summary>
        private bool IsInvalid(string loginId)
        {
            if (invalidUsers == null)
                return false;

            lock (lockThis)
            {
                int pos = invalidUsers.FindIndex(delegate(string s)
                {
                    return (loginId == s);
                });
                if (pos < 0)
                {
                    return false;
                }

                invalidUsers.RemoveAt(pos);
            }
            return true;
        }
        #endregion
    }
}
