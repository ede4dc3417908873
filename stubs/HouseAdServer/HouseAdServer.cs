// Stand-in for the house-ad server that HouseAd asks (its fixed URL stays as it is). It listens on 127.0.0.1 at a
// free port and is reached as an HTTP proxy: point WWW.Proxy (or HTTP_PROXY) at the address Start() returns.
// Answers: the banner request -> "<id>-vg-<click address>-vg-<image address>", the image -> a blank 1x1 PNG,
// a request ending in "&givelink=1" -> StoreLink. Anything else -> 404. Every requested URL is kept in Requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class HouseAdServer : IDisposable
{
	/// <summary>The host name HouseAd's banner URL names; the click and image addresses use it too.</summary>
	public const string Host = "mads.welbevel.com";
	public const string ClickAddress = "http://" + Host + "/click.php?ad=1";
	public const string ImageAddress = "http://" + Host + "/banner.png";
	public string StoreLink = "market://details?id=com.example.housead";

	// A blank (white) 1x1 RGB PNG.
	public static readonly byte[] BlankPng = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

	readonly List<string> requests = new List<string>();
	TcpListener listener;

	/// <summary>Copy of the absolute URLs requested so far, in order.</summary>
	public List<string> Requests { get { lock (requests) return new List<string>(requests); } }

	/// <summary>Starts listening; returns the proxy URL ("http://127.0.0.1:PORT").</summary>
	public string Start()
	{
		listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		TcpListener l = listener;
		Task.Run(async () =>
		{
			while (true)
			{
				TcpClient c;
				try { c = await l.AcceptTcpClientAsync(); }
				catch (Exception) { return; }	// stopped
				_ = Task.Run(() => Serve(c));
			}
		});
		return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	public void Stop()
	{
		if (listener != null)
			listener.Stop();
		listener = null;
	}

	public void Dispose() { Stop(); }

	void Serve(TcpClient c)
	{
		using (c)
		using (NetworkStream stream = c.GetStream())
		{
			try
			{
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string[] first = (reader.ReadLine() ?? "").Split(' ');
				string host = Host, line;
				while (!string.IsNullOrEmpty(line = reader.ReadLine()))
					if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
						host = line.Substring(5).Trim();
				if (first.Length < 2)
					return;
				// A proxy request carries the absolute URI; a direct one only the path.
				string url = first[1].StartsWith("/") ? "http://" + host + first[1] : first[1];
				lock (requests) requests.Add(url);

				int status = 200;
				string type = "text/plain";
				byte[] body;
				if (url.EndsWith("&givelink=1"))
					body = Encoding.UTF8.GetBytes(StoreLink);
				else if (url.Contains("/md.request.php"))
					body = Encoding.UTF8.GetBytes("housead-vg-" + ClickAddress + "-vg-" + ImageAddress);
				else if (url == ImageAddress)
				{
					type = "image/png";
					body = BlankPng;
				}
				else
				{
					status = 404;
					body = Encoding.UTF8.GetBytes("not found");
				}
				string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: " + type
					+ "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
				byte[] h = Encoding.ASCII.GetBytes(head);
				stream.Write(h, 0, h.Length);
				stream.Write(body, 0, body.Length);
				stream.Flush();
			}
			catch (IOException) { }
		}
	}
}
