/*
 * Accepts only one fixed pair of login ID and credential, both the same literal, and loads a
 * NullUser identity for any login ID.
 */
namespace OBVITIX.Auth
{
    public class NullAuthProvider : AuthProvider
    {
        protected override Identity LoadIdentity(string loginId)
        {
            return new Identity(new NullUser());
        }

        protected override bool VerifyCredential(string loginId, string credential)
        {
            if (loginId == "nulluser" && credential == "nulluser")
            {
                return true;
            }

            return false;
        }
    }
}
