/*
 * Abstract store for the signed-in Identity: subclasses initialize, read, save and remove it,
 * report whether a user is authenticated, and invalidate by login id.
 */
using System;

using OBVITIX.Util;

namespace OBVITIX.Auth
{
	public abstract class AuthStorage
	{
		protected internal AuthConfigSection config;

		public abstract Identity GetIdentity();
		public abstract bool IsAuthenticated();
		public abstract void SaveIdentity(Identity identity);
		public abstract void RemoveIdentity();
		public abstract void Invalidate(String loginId);
		public abstract void Init();
	}
}
