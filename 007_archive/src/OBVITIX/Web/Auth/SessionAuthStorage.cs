/*
 * Keeps the signed-in identity in ASP.NET session state under config.sessionName, and lets any
 * request force a user's sign-out by adding that login ID to a static list shared by every
 * session. GetIdentity and IsAuthenticated check the stored identity's name against that list, and
 * on a match they remove the session entry and report no user.
 */
using System;
using System.Web.SessionState;

using OBVITIX.Util;
using OBVITIX.Auth;

namespace OBVITIX.Web.Auth {
	public class SessionAuthStorage : AuthStorage {

		/// <summary>
		/// Shared by all sessions and created on first use by Invalidate, under lockThis.
		/// </summary>
		private static System.Collections.Generic.List<string> invalidUsers;
		public SessionAuthStorage() : base() {
		}

		private static object lockThis = new Object();

		#region 認証系メソッド

		public override Identity GetIdentity() {
			string name = config.sessionName;
			var context = System.Web.HttpContext.Current;
			var id = (Identity)context.Session[name];

			if (id == null) {
				return null;
			} else if (IsInvalid(id.Name)) {
				// 認証強制終了
				context.Session.Remove(name);
				return null;
			}
			context.Session[name] = id;
			return id;
		}

		public override bool IsAuthenticated() {
			string name = config.sessionName;
			var context = System.Web.HttpContext.Current;
			var id = (Identity)context.Session[name];

			if (id == null) {
				return false;
			} else if (IsInvalid(id.Name)) {
				context.Session.Remove(name);
				return false;
			}
			context.Session[name] = id;
			return true;
		}

		public override void SaveIdentity(Identity identity) {
			string name = config.sessionName;
			var context = System.Web.HttpContext.Current;
			context.Session[name] = identity;
		}

		public override void RemoveIdentity() {
			string name = config.sessionName;
			var context = System.Web.HttpContext.Current;
			context.Session.Remove(name);
		}

		public override void Init() {
		}

		public override void Invalidate(string loginId) {

			lock (lockThis) {
				if (invalidUsers == null) {
					invalidUsers = new System.Collections.Generic.List<string>() ;
				}

				invalidUsers.Add(loginId);
			}
		}


		private bool IsInvalid(string loginId) {
			if (invalidUsers == null) return false ;
			lock (lockThis) {
				// A match removes only one entry, so each Invalidate call ends one later check.
				// Invalidating "u1" twice makes the next two checks for "u1" report it invalid.
				int pos = invalidUsers.FindIndex(s => loginId == s);
				if (pos < 0) {
					return false;
				} else {
					invalidUsers.RemoveAt(pos);
					return true;
				}
			}
		}

		#endregion
	}

}
