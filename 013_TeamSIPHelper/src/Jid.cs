using System;
using System.Linq;

namespace TeamSIPHelper
{
    /// <summary>
    /// Handle a jid and provide needed infos
    /// </summary>
    public class Jid
    {
        #region Members
        private string username;                            //username
        private string resource;                            //resource
        private string server;                              //server
        #endregion

        #region Properties
        public string Username
        {
            get { return username; }
            set { username = value; }
        }
        /// <summary>
        /// Get the internal username
        /// This is the username without the 5 chars context
        /// </summary>
        public string User
        {
            // For "abcdejohn" this gives "john". A name of five chars or fewer has no context and
            // is returned whole, so User equals Username then.
            get
            {
                if (String.IsNullOrWhiteSpace(username))
                    return string.Empty;
                if (username.Length <= 5)
                    return username;
                return username.Substring(5, username.Length - 5);
            }
        }
        /// <summary>
        /// Get the context of the jid
        /// This is the first 5 chars of the username
        /// </summary>
        public string Context
        {
            // Empty unless the name is longer than five chars, matching User: "abcdejohn" gives
            // "abcde".
            get
            {
                if (String.IsNullOrWhiteSpace(username) || username.Length <= 5)
                    return string.Empty;
                return username.Substring(0, 5);
            }
        }
        public string Resource
        {
            get { return resource; }
            set { resource = value; }
        }
        public string Server
        {
            get { return server; }
            set { server = value; }
        }
        public string Bare
        {
            get
            {
                // Null parts concatenate as empty, so a jid that was never set gives "@".
                return username + "@" + server;
            }
        }
        public string Full
        {
            get
            {
                // Without a resource this ends in "/".
                return username + "@" + server + "/" + resource;
            }
        }
        #endregion

        #region Constructor / Destructor
        /// <summary>
        /// Create a new jid with leading value
        /// </summary>
        /// <param name="value"></param>
        public Jid(string value)
        {
            Set(value);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Create a jid from value and check if it was successfull
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Jid Create(string value)
        {
            Jid jid = new Jid(value);
            // Returns null instead of an object whose username or server is missing.
            if (jid.IsValid() == false)
                return null;
            return jid;
        }
        /// <summary>
        /// Set the value of an jid
        /// </summary>
        /// <param name="value"></param>
        public void Set(string value)
        {
            // Null or blank input, or input without '@', leaves all fields unchanged, so they stay
            // null after construction.
            if (String.IsNullOrWhiteSpace(value))
                return;
            // Only the first '@' and first '/' split the value: "abcdejohn@host/pc/2" gives
            // username "abcdejohn", server "host", resource "pc/2".
            int pos_at = value.IndexOf('@');
            int pos_slash = value.IndexOf('/');

            if (pos_at != -1)
            {
                username = value.Substring(0, pos_at);
                if (pos_slash != -1)
                {
                    server = value.Substring(pos_at + 1, pos_slash - pos_at - 1);
                    resource = value.Substring(pos_slash + 1, value.Length - pos_slash - 1);
                }
                else
                {
                    // The resource is not cleared here, so calling Set again keeps an earlier
                    // resource.
                    server = value.Substring(pos_at + 1, value.Length - pos_at - 1);
                }
            }
        }
        /// <summary>
        /// Check if the jid is a valid jid
        /// </summary>
        /// <returns>True if the jid is valid</returns>
        public bool IsValid()
        {
            return !String.IsNullOrWhiteSpace(username) && !String.IsNullOrWhiteSpace(server);
        }
        /// <summary>
        /// Get the value of an bare jid
        /// </summary>
        /// <param name="jid"></param>
        /// <returns></returns>
        public static string GetBare(string jid)
        {
            // Input without '@' yields "@".
            return new Jid(jid).Bare;
        }
        /// <summary>
        /// Check if the jids are pretty the same
        /// </summary>
        /// <param name="jid">Jid to compare with</param>
        /// <param name="ignoreContext">Compare without context</param>
        /// <returns>True if the jids are the same</returns>
        public bool Equals(Jid jid, bool ignoreContext = false)
        {
            // The argument must not be null. Comparison is ordinal and case-sensitive.
            if (jid.Bare == Bare)
                return true;
            // Also matches when one side's name without its context equals the other's full name:
            // "abcdejohn" equals "john", but "abcdejohn" and "xyzabjohn" do not.
            if (ignoreContext == true)
                if (jid.Server == server)
                    if (jid.User == username || jid.Username == User)
                        return true;
            return false;
        }
        #endregion
    }
}
