using System;

namespace Setup
{
    public class UserInfo
    {
        /// <summary>
        /// Passes an empty domain, which takes the IsNullOrEmpty branch, so the string has no
        /// domain prefix.
        /// </summary>
        public UserInfo(string user, string password)
            : this("", user, password)
        {
        }

        public UserInfo(string domain, string user, string password)
        {
            this.Domain = domain;
            this.User = user;
            this.Password = password;
            // For example, domain "corp", user "bob" and password "pw" give "corp\bob:pw".
            if (String.IsNullOrEmpty(domain))
                UserInfoString = user + ":" + password;
            else
                UserInfoString = domain + "\\" + user + ":" + password;
        }

        public UserInfo(string strUserInfo)
        {
            this.UserInfoString = strUserInfo;
            // "corp\bob:pw" splits into "corp\bob" and "pw". Without a colon, Password stays null.
            string[] arr = strUserInfo.Split(':');
            User = arr[0];
            if (arr.Length > 1)
                Password = arr[1];
            // Splits at the first backslash; without one, Domain stays null and User is kept
            // whole.
            int i = User.IndexOf('\\');
            if (i >= 0)
            {
                Domain = User.Substring(0, i);
                User = User.Substring(i + 1);
            }
        }

        /// <summary>
        /// The setters are private, so the values come only from the constructors.
        /// </summary>
        public string UserInfoString { get; private set; }
        public string User { get; private set; }
        public string Domain { get; private set; }
        public string Password { get; private set; }

        public override string ToString()
        {
            return UserInfoString;
        }
    }
}
