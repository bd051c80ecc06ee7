/*
 * Carries proxy, header, timeout and endpoint settings for an outgoing web request; only the
 * headers and the two-minute timeout get values when it is built.
 */
using System.Net;
using System.Collections.Specialized;

namespace ZaltaVex.Licensing.v4
{
	internal sealed class WebRequestSettings
	{
		internal bool ProxyEnabled;
		internal IWebProxy Proxy;
		internal System.Collections.Specialized.NameValueCollection Headers;

		internal int TimeoutMilliseconds;

		internal string Endpoint;

		
		
		// Constructor

		public WebRequestSettings()
		{
			// Header names match regardless of case, so "Accept" and "accept" share one entry.
			Headers = new NameValueCollection(new System.Collections.CaseInsensitiveHashCodeProvider(), new System.Collections.CaseInsensitiveComparer());
			TimeoutMilliseconds = 120000;
		}
	}
}
