/*
 * Holds a download address together with its Referer, UserInfo and Authenticate settings as plain
 * read-write properties. The public parameterless constructor and the setters are what allow XML
 * round-tripping. Unset values stay null or false.
 */
namespace Setup
{
    /// <summary>
    /// 资源位置：下载地址及其请求信息，随DTaskData一起保存为XML。
    /// </summary>
    public class ResourceLocation
    {
        private string m_URL;
        private string m_Referer;
        private string m_UserInfo;
        private bool m_Authenticate;

        public string URL
        {
            get { return m_URL; }
            set { m_URL = value; }
        }

        public string Referer
        {
            get { return m_Referer; }
            set { m_Referer = value; }
        }

        public string UserInfo
        {
            get { return m_UserInfo; }
            set { m_UserInfo = value; }
        }

        public bool Authenticate
        {
            get { return m_Authenticate; }
            set { m_Authenticate = value; }
        }
    }
}
