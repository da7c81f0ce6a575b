/*
 * Settings bag read by SetProxy. Nothing is applied unless UseProxy is true, and credentials only
 * with a non-empty ProxyUserName.
 */
namespace Setup
{
    public class ProxySettings
    {
        public string ProxyAddress { get; set; }

        public string ProxyUserName { get; set; }

        public string ProxyPassword { get; set; }

        public string ProxyDomain { get; set; }

        public bool UseProxy { get; set; }

        public bool ProxyByPassOnLocal { get; set; }

        public int ProxyPort { get; set; }
    }
}
