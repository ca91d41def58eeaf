// Stand-in for the two web services that the library calls, the music-events API and the
// IP-location API, which can't be reached here. It answers as an HTTP proxy, so a caller whose
// http_proxy points at it keeps the library's URLs: dotnet run --project stubs [port]
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Linq;

namespace Stubs
{
    public static class WebServices
    {
        private static readonly XDocument Catalogue = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "events.xml"));
        private static readonly string[][] Ranges = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ip-ranges.csv"))
            .Skip(1).Select(line => line.Split(',')).ToArray();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8099;
            Start(port);
            Console.WriteLine("Answering as an HTTP proxy on port {0}; press Ctrl+C to stop.", port);
            Task.Delay(-1).Wait();
        }

        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (listener.IsListening == false)
                    {
                        return;
                    }

                    Answer(context);
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            NameValueCollection query = HttpUtility.ParseQueryString(context.Request.Url.Query);
            XElement reply;
            switch (context.Request.Url.Host)
            {
                case "ws.audioscrobbler.com":
                    // Only location and limit are read. The real music-events API rejects a
                    // request without a valid api_key and method, but here any path and query on
                    // this host get events.
                    reply = GetEvents(query["location"], query["limit"], context.Response);
                    break;
                case "api.ipinfodb.com":
                    // Only ip is read, and the key that the real IP-location API requires is not
                    // checked.
                    reply = GetLocation(query["ip"]);
                    break;
                default:
                    context.Response.StatusCode = 502;
                    reply = new XElement("error", "No stand-in for " + context.Request.Url.Host);
                    break;
            }

            byte[] body = Encoding.UTF8.GetBytes(reply.ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static XElement GetEvents(string location, string limit, HttpListenerResponse response)
        {
            if (string.IsNullOrEmpty(location))
            {
                response.StatusCode = 400;
                return new XElement("lfm", new XAttribute("status", "failed"),
                    new XElement("error", new XAttribute("code", 6), "No location given"));
            }

            int count;
            if (int.TryParse(limit, out count) == false)
                count = 10;

            string place = location.Split(',')[0].Trim();
            // Only a venue's exact city or country name matches, ignoring case, against the whole
            // location or its text before the first comma. There is no search by distance, which
            // the real service offers.
            var events = Catalogue.Descendants("event")
                .Where(e => new[] { "city", "country" }
                    .Select(name => e.Element("venue").Element("location").Element(name).Value)
                    .Any(value => value.Equals(location, StringComparison.OrdinalIgnoreCase) || value.Equals(place, StringComparison.OrdinalIgnoreCase)))
                .Take(count);
            return new XElement("lfm", new XAttribute("status", "ok"),
                new XElement("events", new XAttribute("location", location), events));
        }

        private static XElement GetLocation(string ip)
        {
            IPAddress address;
            string[] range = null;
            if (ip != null && ip.Split('.').Length == 4 && IPAddress.TryParse(ip, out address) && address.AddressFamily == AddressFamily.InterNetwork)
            {
                uint number = ToNumber(address);
                range = Ranges.FirstOrDefault(r => ToNumber(IPAddress.Parse(r[0])) <= number && number <= ToNumber(IPAddress.Parse(r[1])));
            }

            if (range == null)
            {
                return new XElement("Response",
                    new XElement("statusCode", "ERROR"),
                    new XElement("statusMessage", "Invalid IP address or no location known for it."),
                    new XElement("ipAddress", ip));
            }

            return new XElement("Response",
                new XElement("statusCode", "OK"),
                new XElement("statusMessage", ""),
                new XElement("ipAddress", ip),
                new XElement("countryCode", range[2]),
                new XElement("countryName", range[3]),
                new XElement("regionName", range[4]),
                new XElement("cityName", range[5]),
                new XElement("zipCode", range[6]),
                new XElement("latitude", range[7]),
                new XElement("longitude", range[8]),
                new XElement("timeZone", range[9]));
        }

        private static uint ToNumber(IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            return (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
        }
    }
}
