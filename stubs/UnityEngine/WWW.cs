// Stand-in for the Unity engine (UnityEngine): WWW, a GET of a URL done in the background with .NET's HttpClient.
// The client honours the proxy environment variables (HTTP_PROXY/http_proxy), or WWW.Proxy when a host sets it,
// so a run can send a fixed host name to a stand-in server on this machine. `yield return www` waits for isDone.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		/// <summary>Host-facing: the proxy for requests made from now on; null uses the environment's setting.
		/// (.NET reads HTTP_PROXY once per process, so tests point this at their stand-in server instead.)</summary>
		public static IWebProxy Proxy;

		static readonly object gate = new object();
		static HttpClient client;
		static IWebProxy clientProxy;

		volatile bool done;
		string m_Error;
		byte[] m_Bytes;

		public WWW(string url)
		{
			HttpClient http = Client();
			Task.Run(async () =>
			{
				try
				{
					using (HttpResponseMessage response = await http.GetAsync(url))
					{
						m_Bytes = await response.Content.ReadAsByteArrayAsync();
						if (!response.IsSuccessStatusCode)
							m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					m_Error = e.GetBaseException().Message;
				}
				done = true;
			});
		}

		static HttpClient Client()
		{
			lock (gate)
			{
				if (client == null || !ReferenceEquals(clientProxy, Proxy))
				{
					HttpClientHandler handler = new HttpClientHandler();
					if (Proxy != null)
					{
						handler.Proxy = Proxy;
						handler.UseProxy = true;
					}
					client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
					clientProxy = Proxy;
				}
				return client;
			}
		}

		public bool isDone { get { return done; } }
		/// <summary>Null on success; the status or the exception's message otherwise.</summary>
		public string error { get { return done ? m_Error : null; } }
		public byte[] bytes { get { return done && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text { get { return done && m_Bytes != null ? System.Text.Encoding.UTF8.GetString(m_Bytes) : string.Empty; } }

		/// <summary>Replaces the texture's image (and size) with the downloaded PNG/JPEG, as Unity does.</summary>
		public void LoadImageIntoTexture(Texture2D texture)
		{
			if (texture != null && done)
				texture.LoadImage(bytes);
		}
	}
}
