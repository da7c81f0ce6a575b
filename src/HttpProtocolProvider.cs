/*
 * Downloads over HTTP and HTTPS with HttpWebRequest. GetFileInfo makes a plain request to learn
 * the size, range support, type and date, and hands back the open body stream. CreateStream
 * requests one byte range for a part.
 */
using System;
using System.IO;
using System.Net;

namespace Setup
{
    /// <summary>
    /// HTTP/HTTPS下载协议
    /// </summary>
    public class HttpProtocolProvider : BaseProtocolProvider, IProtocolProvider
    {
        public RemoteFileInfo GetFileInfo(ResourceLocation location, ProxySettings proxy, out Stream stream)
        {
            HttpWebResponse response = (HttpWebResponse)GetRequest(location, proxy).GetResponse();
            RemoteFileInfo fileInfo = new RemoteFileInfo();
            //长度未知时为-1
            fileInfo.FileSize = response.ContentLength;
            // Only an Accept-Ranges value of "bytes", in any letter case, marks the file as
            // splittable. A missing header gives false.
            fileInfo.AcceptRanges = string.Equals(response.Headers["Accept-Ranges"], "bytes", StringComparison.OrdinalIgnoreCase);
            fileInfo.MimeType = response.ContentType;
            fileInfo.LastModified = response.LastModified;
            stream = response.GetResponseStream();
            return fileInfo;
        }

        public Stream CreateStream(ResourceLocation location, ProxySettings proxy, long from, long to)
        {
            HttpWebRequest request = (HttpWebRequest)GetRequest(location, proxy);
            // A negative to means open-ended: from 40960 sends bytes=40960-. Otherwise both ends
            // are inclusive.
            if (to < 0)
            {
                request.AddRange(from);
            }
            else
            {
                request.AddRange(from, to);
            }
            return request.GetResponse().GetResponseStream();
        }
    }
}
