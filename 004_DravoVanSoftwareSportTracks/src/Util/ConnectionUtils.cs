using System;
using System.Net;
using DravoVanSoftware.Common.Data;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
namespace DravoVanSoftware.SportTracks.Util
{
    class ConnectionUtils
    {
        /// <summary>
        /// Encapsulates creating a WebRequest.  This allows us to centralize logic of programming
        /// proxy settings and other settings, like timeout.
        /// </summary>
        /// <param name="url">The url of interest</param>
        /// <returns>An HttpWebRequest.  The calling routine should further sub-class if needed, for example, if it needs a POST (set Method property)</returns>
        public static HttpWebRequest CreateHttpWebRequest(string url, int timeoutRequestSeconds)
        {
            IInternetSettings InternetSettings = Application.Instance.SystemPreferences.InternetSettings;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // Converts seconds to milliseconds, e.g. 30 becomes 30000. Stay below 2,147,483
            // seconds or the int product overflows.
            request.Timeout = timeoutRequestSeconds * 1000; //msec
            // Default logged-in credentials are only attached off Unix platforms.
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                // Set the current windows logged in user by default
                request.Credentials = CredentialCache.DefaultCredentials;
            }

            string host = "";
            int port = 0;

            // Proxy host and port are read only when the user enabled a proxy. Otherwise they stay
            // empty and zero.
            if (InternetSettings.UseProxy)
            {
                host = InternetSettings.ProxyHost.Trim();
                port = InternetSettings.ProxyPort;
            }

            // We only set the proxy explictly if we've got a host and port defined (do not override the default)
            if (host.Length > 0 && port != 0)
            {
                // If building the proxy throws, the error is only logged and the request keeps the
                // proxy it was created with.
                try
                {
                    WebProxy proxy = new WebProxy(host, port);
                    // A username without a password, or the reverse, sends no proxy credentials.
                    if (InternetSettings.ProxyUsername.Length > 0 && InternetSettings.ProxyPassword.Length > 0)
                    {
                        proxy.Credentials = new NetworkCredential(InternetSettings.ProxyUsername, InternetSettings.ProxyPassword);
                    }
                    request.Proxy = proxy;
                }
                catch (Exception e)
                {
                    Logger.GetLogger(typeof(ConnectionUtils)).Error(e);
                }
            }
            // Otherwise, explitly set it to the default web proxy
            else
            {
                // Used when no proxy is enabled, or when the host is blank or the port is zero.
                request.Proxy = WebRequest.DefaultWebProxy;
            }

            // We disguise our request as a legit client so that we don't get stopped by firewalls etc.
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 1.1.4322) ";
            // Method is left unset, so callers that need POST must set it themselves.
            return request;
        }
    }
}
