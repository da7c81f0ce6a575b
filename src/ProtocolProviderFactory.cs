/*
 * Chooses the download protocol from the URL scheme. Both http and https get a new
 * HttpProtocolProvider, and any other scheme throws NotSupportedException.
 */
using System;

namespace Setup
{
    /// <summary>
    /// 按下载地址的协议取得下载协议
    /// </summary>
    public static class ProtocolProviderFactory
    {
        public static IProtocolProvider GetProvider(string url)
        {
            // A relative or malformed URL throws UriFormatException here, before the scheme is
            // checked.
            Uri uri = new Uri(url);
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                return new HttpProtocolProvider();
            }
            throw new NotSupportedException("不支持的下载协议：" + uri.Scheme);
        }
    }
}
