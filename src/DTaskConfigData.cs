/*
 * Describes one byte range of a download: where it begins and ends, how far writing has got, and
 * which proxy to use. Progress within the range is derived from the positions rather than stored.
 */
namespace Setup
{
    public class DTaskConfigData
    {
        private long m_BeginIndex;
        private long m_EndIndex;
        /// <summary>
        /// Current write position inside the range; DownloadSize is measured from BeginIndex up to
        /// this value.
        /// </summary>
        private long m_CurIndex;
        private ProxySettings m_Proxy;

        public DTaskConfigData()
        {
        }

        public long BeginIndex
        {
            get
            {
                return m_BeginIndex;
            }
            set
            {
                m_BeginIndex = value;
            }
        }

        public long EndIndex
        {
            get
            {
                return m_EndIndex;
            }
            set
            {
                m_EndIndex = value;
            }
        }

        public long CurIndex
        {
            get
            {
                return m_CurIndex;
            }
            set
            {
                m_CurIndex = value;
            }
        }

        /// <summary>
        /// Computed as CurIndex minus BeginIndex without looking at EndIndex; for example Begin
        /// 1000 and Cur 1500 give 500 bytes downloaded.
        /// </summary>
        public long DownloadSize
        {
            get
            {
                return this.CurIndex - this.BeginIndex;
            }
        }

        public ProxySettings Proxy
        {
            get
            {
                return m_Proxy;
            }
            set
            {
                m_Proxy = value;
            }
        }
    }
}
