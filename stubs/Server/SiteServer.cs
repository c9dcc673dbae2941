// Stand-in for the game's web site and its language site, which cannot be had here. It serves the
// files in www/, by host name and path, to requests sent to it as an HTTP proxy, so the scripts'
// URLs stay as written: a run points them here with http_proxy=http://127.0.0.1:PORT. It listens on
// 127.0.0.1 only and answers 404 for what www/ lacks.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public static class SiteServer
{
	/// <summary>dotnet run --project stubs/Server -- PORT (8080 without one)</summary>
	public static void Main (string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
		Start(port, Path.Combine(AppContext.BaseDirectory, "www"));
		Console.WriteLine("Serving www/ to proxy requests on 127.0.0.1:" + port);
		Thread.Sleep(Timeout.Infinite);
	}

	public static TcpListener Start (int port, string root)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Task.Run(async () =>
		{
			while (true)
			{
				TcpClient client = await listener.AcceptTcpClientAsync();
				_ = Task.Run(() => Answer(client, root));
			}
		});
		return listener;
	}

	/// <summary>A request to a proxy names the whole URL: "GET http://host/path HTTP/1.1".</summary>
	static void Answer (TcpClient client, string root)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			StreamReader reader = new StreamReader(stream);
			Uri url = new Uri(reader.ReadLine().Split(' ')[1]);
			while (!string.IsNullOrEmpty(reader.ReadLine())) { }
			string file = Path.Combine(root, url.Host, url.AbsolutePath.TrimStart('/'));
			bool found = File.Exists(file);
			byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found");
			stream.Write(Encoding.ASCII.GetBytes((found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
			stream.Write(body);
			Console.WriteLine((found ? "200 " : "404 ") + url);
		}
	}
}
