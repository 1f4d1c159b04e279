/*
 * Authenticates users against an LDAP directory through System.DirectoryServices. Both overrides
 * read the directory URL, a service principal and its credential from app settings, bind as that
 * account, and search under the URL's base for an entry whose uid equals the escaped login id and
 * which has any cn. VerifyCredential then binds a second time as the found entry's distinguished
 * name with the supplied credential, and any failure there gives false. LoadIdentity returns an
 * Identity holding a NullUser when the entry exists, and null when it does not or when anything
 * throws.
 */
using System;
using System.Text;
using System.DirectoryServices;
using OBVITIX.Config;
using OBVITIX.Models;
using OBVITIX.Util;
using OBVITIX.Acl;

namespace OBVITIX.Auth
{
    public class LdapAuthProvider : AuthProvider
    {

        /// <summary>
        /// Loaded once in the constructor and read on every call for the LDAP settings.
        /// </summary>
        private ConfigFile ldapConfig = null;

        public LdapAuthProvider()
        {
            ldapConfig = ConfigFactory.GetConfig();
        }

        /// <summary>
        /// Returns the attribute's first value as a string, or "" when the attribute is missing,
        /// empty, null or of another type; byte arrays are decoded as ASCII.
        /// </summary>
        private string getProperty(SearchResult result, string propertyName)
        {
            ResultPropertyValueCollection col = result.Properties[propertyName];
            if(col == null) return "";
            if(col.Count == 0) return "";
            if(col[0] == null) return "";
            if(col[0] is string) return StringUtil.StringValue(col[0]);
            if(col[0] is byte[]) return System.Text.Encoding.ASCII.GetString((byte[])col[0]);
            return "";
        }

        /// <summary>
        /// Replaces each filter metacharacter with a backslash and two hex digits, so "a*b" becomes
        /// "a\2ab" and cannot act as a wildcard; null gives "".
        /// </summary>
        private string escapeLdapFilter(string value)
        {
            if(value == null) return "";
            StringBuilder sb = new StringBuilder();
            foreach(char c in value)
            {
                switch(c)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        protected override Identity LoadIdentity(string loginId)
        {
            Identity identity = new Identity();
            string ldapUrl = ldapConfig.GetAppSettingString("LdapUrl",
                "LDAP://localhost:10389/dc=example,dc=com");
            string ldapPrincipal = ldapConfig.GetAppSettingString("LdapPrincipal",
                "uid=admin,ou=system");
            string ldapCredential = ldapConfig.GetAppSettingString("LdapCredentials",
                "secret");
            try
            {
                DirectoryEntry root = new DirectoryEntry(
                    ldapUrl,
                    ldapPrincipal,
                    ldapCredential,
                    AuthenticationTypes.None);
                root.RefreshCache(); // need this so it dosent bind lazzy


                DirectorySearcher searcher = new DirectorySearcher();
                searcher.SearchRoot = root;
                searcher.Filter = "(&(uid="+ escapeLdapFilter(loginId) +")(cn=*))";
                SearchResult sr = searcher.FindOne();
                // No matching entry gives null rather than an empty Identity.
                if(sr == null) return null;
                identity.User = new NullUser();
                string password = getProperty(sr, "userPassword");
                IAclRole role = new AclRole();
                role.id = 0;
                role.name = "null user";
                return identity;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        private string getDistinguishedName(SearchResult result)
        {
            string dn = getProperty(result, "distinguishedName");
            if(dn.Length > 0) return dn;
            string path = result.Path;
            int start = path.IndexOf("://");
            if(start < 0) return path;
            int slash = path.IndexOf('/', start + 3);
            return slash < 0 ? path.Substring(start + 3) : path.Substring(slash + 1);
        }

        protected override bool VerifyCredential(string loginId, string credential)
        {
            // An LDAP simple bind with an empty password is an unauthenticated bind that can
            // succeed without checking anything, so empty input is refused before any bind.
            if(string.IsNullOrEmpty(loginId) || string.IsNullOrEmpty(credential)) return false;
            string ldapUrl = ldapConfig.GetAppSettingString("LdapUrl",
                "LDAP://localhost:10389/dc=example,dc=com");
            string ldapPrincipal = ldapConfig.GetAppSettingString("LdapPrincipal",
                "uid=admin,ou=system");
            string ldapCredential = ldapConfig.GetAppSettingString("LdapCredentials",
                "secret");
            try
            {
                SearchResult sr;
                // The service-account entry and searcher are disposed before the user bind; only
                // the SearchResult is kept.
                using(DirectoryEntry root = new DirectoryEntry(
                    ldapUrl,
                    ldapPrincipal,
                    ldapCredential,
                    AuthenticationTypes.None))
                using(DirectorySearcher searcher = new DirectorySearcher(root))
                {
                    searcher.Filter = "(&(uid="+ escapeLdapFilter(loginId) +")(cn=*))";
                    sr = searcher.FindOne();
                }
                if(sr == null) return false;
                string userDn = getDistinguishedName(sr);
                // This bind as the found DN with the caller's credential is the real password
                // check; a wrong password makes RefreshCache throw, and the catch turns that into
                // false.
                using(DirectoryEntry userEntry = new DirectoryEntry(
                    sr.Path,
                    userDn,
                    credential,
                    AuthenticationTypes.None))
                {
                    userEntry.RefreshCache(); // forces the bind with the user's credential
                }
                // Reached only after the user bind succeeded.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
