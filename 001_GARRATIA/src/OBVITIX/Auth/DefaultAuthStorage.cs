/*
 * Keeps the signed-in identity in one static field, so every instance in the process shares a
 * single identity. Saving replaces it, removing sets it to null, and IsAuthenticated means only
 * that the field is non-null.
 */
using OBVITIX.Util;

namespace OBVITIX.Auth
{
    public class DefaultAuthStorage : AuthStorage
    {
        static private Identity identity;

        static DefaultAuthStorage()
        {
            identity = null;
        }

        #region IAuthStorage メンバ
        override public void Init()
        {

        }

        override public Identity GetIdentity()
        {
            return identity;
        }

        override public bool IsAuthenticated()
        {
            if (identity == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        override public void SaveIdentity(Identity identity)
        {
            DefaultAuthStorage.identity = identity;
        }

        override public void RemoveIdentity()
        {
            DefaultAuthStorage.identity = null;
        }

        /// <summary>
        /// Does nothing: the loginId is ignored and the stored identity stays as it is.
        /// </summary>
        override public void Invalidate(string loginId)
        {
        }
        #endregion

    }
}
