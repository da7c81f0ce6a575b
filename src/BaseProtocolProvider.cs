/*
 * Builds WebRequest objects for a resource location with a fixed five-second timeout and optional
 * proxy settings. HTTP providers also get the location's Referer header. The static constructor
 * runs before the class is first used, and it raises the process-wide per-host connection limit to
 * Int32.MaxValue so that many parallel requests to one server are not queued. GetRequest calls
 * SetProxy on the request it creates.
 */
using System;
using System.Net;

namespace Setup
{
    public class BaseProtocolProvider
    {
        static BaseProtocolProvider()
        {
            ServicePointManager.DefaultConnectionLimit = Int32.MaxValue;
        }

        protected WebRequest GetRequest(ResourceLocation location, ProxySettings proxy)
        {
            WebRequest request;
            // The HttpProtocolProvider check decides whether the request is cast to HttpWebRequest
            // and given a Referer; any other provider gets a plain WebRequest.
            if (this is HttpProtocolProvider)
            {
                HttpWebRequest httpRequest = (HttpWebRequest)HttpWebRequest.Create(location.URL);
                httpRequest.Referer = location.Referer;
                // Timeout is in milliseconds, so 5000 means five seconds.
                httpRequest.Timeout = 5000;
                SetProxy(httpRequest, proxy);
                request = httpRequest;
            }
            else
            {
                request = WebRequest.Create(location.URL);
                request.Timeout = 5000; 
                SetProxy(request, proxy);
            }
            return request;
        }
        protected void SetProxy(WebRequest request, ProxySettings settings)
        {
            // A null settings object or UseProxy false leaves the request's default proxy
            // untouched.
            if ((settings != null) && settings.UseProxy)
            {
                WebProxy proxy = new WebProxy(settings.ProxyAddress, settings.ProxyPort);
                proxy.BypassProxyOnLocal = settings.ProxyByPassOnLocal;
                request.Proxy = proxy;
                // Credentials are attached only when a user name is set; password and domain are
                // passed as they are, even if null.
                if (!string.IsNullOrEmpty(settings.ProxyUserName))
                {
                    request.Proxy.Credentials = new NetworkCredential(settings.ProxyUserName, settings.ProxyPassword, settings.ProxyDomain);
                }
            }
        }
    }

}
