/*
 * Holds what is known about the remote file: MIME type, whether byte ranges are accepted, size and
 * last-modified time. DTaskData exposes FileSize and AcceptRanges from this object and falls back
 * to defaults while it is null.
 */
using System;

namespace Setup
{
    public class RemoteFileInfo
    {
        private string m_MimeType;
        private bool m_AcceptRanges;

        /// <summary>
        /// Starts at DateTime.MinValue and stays there until it is assigned, so an unset time is
        /// not mistaken for a real one.
        /// </summary>
        private DateTime m_LastModified = DateTime.MinValue;
        /// <summary>
        /// Defaults to 0 until it is assigned.
        /// </summary>
        private long m_FileSize;

        public string MimeType
        {
            get
            {
                return m_MimeType;
            }
            set
            {
                m_MimeType = value;
            }
        }

        public bool AcceptRanges
        {
            get
            {
                return m_AcceptRanges;
            }
            set
            {
                m_AcceptRanges = value;
            }
        }

        public long FileSize
        {
            get
            {
                return m_FileSize;
            }
            set
            {
                m_FileSize = value;
            }
        }

        public DateTime LastModified
        {
            get
            {
                return m_LastModified;
            }
            set
            {
                m_LastModified = value;
            }
        }
    }
}
