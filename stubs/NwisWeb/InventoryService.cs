// Stand-in for the NWIS web site inventory service: answers /nwis/inventory on 127.0.0.1 with the
// made-up sites of sites.xml that lie inside the requested box, in origin form or as an HTTP proxy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace NwisWeb
{
	public class InventoryService
	{
		private readonly TcpListener listener;
		private readonly XmlDocument sites = new XmlDocument();
		public readonly List<string> Queries = new List<string>();

		public InventoryService(int port)
		{
			sites.Load(typeof(InventoryService).Assembly.GetManifestResourceStream("NwisWeb.sites.xml"));
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
		}

		public void Stop()
		{
			listener.Stop();
		}

		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (SocketException)
				{
					return;
				}
				using (client)
					Answer(client.GetStream());
			}
		}

		private void Answer(NetworkStream stream)
		{
			StreamReader reader = new StreamReader(stream);
			string[] request = reader.ReadLine().Split(' ');
			while (!string.IsNullOrEmpty(reader.ReadLine())) { }
			// An HTTP proxy receives the absolute form, "GET http://HOST/path?query HTTP/1.1".
			Uri target = new Uri(new Uri("http://127.0.0.1/"), request[1]);
			string status = "200 OK";
			string body = "";
			if (request[0] != "GET" || target.AbsolutePath != "/nwis/inventory")
				status = "404 Not Found";
			else
			{
				Console.WriteLine(target.Query);
				Queries.Add(target.Query);
				body = Inventory(target.Query);
			}
			byte[] content = Encoding.UTF8.GetBytes(body);
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(content, 0, content.Length);
		}

		/// <summary>
		/// The sites inside the query's box, with the requested columns in the order requested.
		/// Longitudes are west-positive.
		/// </summary>
		private string Inventory(string query)
		{
			double west = 0, north = 0, east = 0, south = 0;
			List<string> columns = new List<string>();
			// Only the four box corners and column_name are read, and every other parameter is
			// skipped. The NWIS service also filters on further parameters, such as site type.
			foreach (string parameter in query.TrimStart('?').Split('&'))
			{
				string[] pair = parameter.Split('=');
				string value = Uri.UnescapeDataString(pair[pair.Length - 1]);
				switch (pair[0])
				{
					case "nw_longitude_va":
						west = double.Parse(value, CultureInfo.InvariantCulture);
						break;
					case "nw_latitude_va":
						north = double.Parse(value, CultureInfo.InvariantCulture);
						break;
					case "se_longitude_va":
						east = double.Parse(value, CultureInfo.InvariantCulture);
						break;
					case "se_latitude_va":
						south = double.Parse(value, CultureInfo.InvariantCulture);
						break;
					case "column_name":
						columns.Add(value);
						break;
				}
			}
			XmlDocument answer = new XmlDocument();
			XmlNode root = answer.AppendChild(answer.CreateElement("sites"));
			foreach (XmlElement site in sites.DocumentElement.ChildNodes)
			{
				double lat = Degrees(site["lat_va"].InnerText);
				double lon = Degrees(site["long_va"].InnerText);
				if (lat < south || lat > north || lon < east || lon > west)
					continue;
				XmlNode found = root.AppendChild(answer.CreateElement("site"));
				foreach (string column in columns)
					found.AppendChild(answer.CreateElement(column)).InnerText = site[column] == null ? "" : site[column].InnerText;
			}
			if (!root.HasChildNodes)
				root.AppendChild(answer.CreateElement("error")).InnerText = "No sites were found.";
			return answer.OuterXml;
		}

		// DDMMSS or DDDMMSS, as lat_va and long_va are kept.
		private static double Degrees(string value)
		{
			int dms = int.Parse(value, CultureInfo.InvariantCulture);
			return dms / 10000 + dms / 100 % 100 / 60.0 + dms % 100 / 3600.0;
		}

		static void Main(string[] args)
		{
			InventoryService service = new InventoryService(int.Parse(args[0]));
			Console.WriteLine("NWIS inventory stand-in on 127.0.0.1:" + service.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
