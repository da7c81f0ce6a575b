/*
 * Holds the state of one download task as an XML-serializable record: target, temporary and config
 * file names, size, checksum, progress, and one DTaskConfigData per byte range. The XmlIgnore
 * properties are read-only shortcuts into RemoteFile and Location. They return 0, false or an
 * empty string while those objects are null. Setting FileName fills TmpFileName, and that setter
 * in turn fills ConfigFileName, but only when the target is still empty. A name that is already
 * set is therefore never overwritten by this chain.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Setup
{
    public class DTaskData
    {
        private string m_Name;
        private string m_TmpFileName;
        private string m_FileName;
        private string m_ConfigFileName;
        private bool m_SaveMode;
        private int m_Num = 0;
        private UInt64 m_CRC32;
        private long m_Size;
        private long m_DownloadSize;
        /// <summary>
        /// Created in the constructor, so it starts empty rather than null; only the setter can
        /// replace it, and that includes replacing it with null.
        /// </summary>
        private List<DTaskConfigData> m_TaskConfigDatas;
        private RemoteFileInfo m_RemoteFile;
        private ResourceLocation m_Location = null;
        private ProxySettings m_Proxy = null;
        private int _downloadid = 0;

        public DTaskData()
        {
            m_TaskConfigDatas = new List<DTaskConfigData>();
        }

        /// <summary>
        /// XmlIgnore keeps these derived values out of the XML. RemoteFile and Location are public
        /// read-write properties and are serialized on their own.
        /// </summary>
        [XmlIgnore()]
        public long FileSize
        {
            get
            {
                // Before RemoteFile is assigned, the size reads as 0 instead of throwing.
                if (m_RemoteFile == null)
                {
                    return 0;
                }
                else
                {
                    return m_RemoteFile.FileSize;
                }
            }
        }

        [XmlIgnore()]
        public bool AcceptRanges
        {
            get
            {
                // Range support reads as false until RemoteFile is assigned.
                if (m_RemoteFile == null)
                {
                    return false;
                }
                else
                {
                    return m_RemoteFile.AcceptRanges;
                }
            }
        }



        [XmlIgnore()]
        public string URL
        {
            get
            {
                // An empty string, not null, is returned when no location is set. Referer and
                // UserInfo below follow the same rule.
                if (m_Location == null)
                {
                    return "";
                }
                else
                {
                    return m_Location.URL;
                }
            }
        }

        [XmlIgnore()]
        public string Referer
        {
            get
            {
                if (m_Location == null)
                {
                    return "";
                }
                else
                {
                    return m_Location.Referer;
                }
            }
        }

        [XmlIgnore()]
        public string UserInfo
        {
            get
            {
                if (m_Location == null)
                {
                    return "";
                }
                else
                {
                    return m_Location.UserInfo;
                }
            }
        }

        public int DownLoadID
        {
            get
            {
                return _downloadid;
            }
            set
            {
                _downloadid = value;
            }
        }

        public int Num
        {
            get
            {
                return m_Num;
            }
            set
            {
                m_Num = value;
            }
        }

        public UInt64 CRC32
        {
            get
            {
                return m_CRC32;
            }
            set
            {
                m_CRC32 = value;
            }
        }

        public long Size
        {
            get
            {
                return m_Size;
            }
            set
            {
                m_Size = value;
            }
        }

        public long DownloadSize
        {
            get
            {
                return m_DownloadSize;
            }
            set
            {
                m_DownloadSize = value;
            }
        }
                private string _uuid;
        /**
         * 唯一id
         */ 
        public string UUID
        {
            get
            {
                return _uuid;
            }
            set
            {
                _uuid = value;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        public string TmpFileName
        {
            get
            {
                return m_TmpFileName;
            }
            set
            {
                m_TmpFileName = value;
                // Derived only while no config name exists; for example TmpFileName "a.zip.ape"
                // gives ConfigFileName "a.zip.ape.apecn".
                if (m_ConfigFileName == null || m_ConfigFileName.Length == 0)
                {
                    m_ConfigFileName = value + ".apecn";
                }
            }
        }

        public string FileName
        {
            get
            {
                return m_FileName;
            }
            set
            {
                m_FileName = value;
                if (m_TmpFileName == null || m_TmpFileName.Length == 0)
                {
                    // Goes through the TmpFileName property rather than the field, so the config
                    // name is derived as well. For example, FileName "a.zip" gives "a.zip.ape" and
                    // then "a.zip.ape.apecn".
                    this.TmpFileName = value + ".ape";
                }
            }
        }

        public string ConfigFileName
        {
            get
            {
                return m_ConfigFileName;
            }
            set
            {
                m_ConfigFileName = value;
            }
        }

        public bool SaveMode
        {
            get
            {
                return m_SaveMode;
            }
            set
            {
                m_SaveMode = value;
            }
        }

        public List<DTaskConfigData> TaskConfigDatas
        {
            get
            {
                return m_TaskConfigDatas;
            }
            // Replaces the whole list, and null is accepted.
            set
            {
                this.m_TaskConfigDatas = value;
            }
        }

        public RemoteFileInfo RemoteFile
        {
            get
            {
                return m_RemoteFile;
            }
            set
            {
                m_RemoteFile = value;
            }
        }

        public ResourceLocation Location
        {
            get
            {
                return m_Location;
            }
            set
            {
                m_Location = value;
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
