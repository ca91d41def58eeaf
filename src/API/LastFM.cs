/*
 * Fetches events near a location from the Last.fm geo.getevents method and turns the XML reply
 * into a list of LastFMModel items. GetEvents starts an asynchronous download. The completion
 * handler parses the document and keeps only events whose start date is later than the current
 * local time. It numbers those events from 1 and builds each model with ExtractVenue and
 * ExtractImages. It then raises UpdateEventNotification once with the whole list. Any failure
 * while starting, downloading or parsing raises AppErrorNotification instead, and no partial list
 * is delivered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Xml.Linq;
using System.Globalization;

namespace BelviLin.Common.API
{
    public class LastFM
    {

        public delegate void UpdateEvent(List<LastFMModel> EventModelList);
        public event UpdateEvent UpdateEventNotification;

        /// <summary>
        /// _location and _limit are placed into the query string as given, with the limit passed as
        /// text such as "10".
        /// </summary>
        public void GetEvents(string _location, string _limit)
        {
            try
            {

                string _apiKey = "YOUR_LASTFM_API_KEY";
                var _url = string.Format("http://ws.audioscrobbler.com/2.0/?method=geo.getevents&location={0}&api_key={1}&limit={2}",
                    _location, _apiKey, _limit);
                var webClient = new WebClient
                {
                    Encoding = Encoding.UTF8
                };

                webClient.DownloadStringAsync(new Uri(_url));
                webClient.DownloadStringCompleted += webClient_DownloadStringCompleted;

            }
            catch
            {
                this.AppErrorNotification();
            }



        }

        public delegate void ErrorNotification();
        public event ErrorNotification AppErrorNotification;

        /// <summary>
        /// Each element's text becomes the URL and its size attribute becomes Size. An image
        /// element without a size attribute throws, which fails the whole update.
        /// </summary>
        public List<EventImage> ExtractImages(IEnumerable<XElement> elements)
        {
            return (from e in elements
                    select new EventImage { Url = e.Value, Size = e.Attribute("size").Value }).ToList<EventImage>();
        }

        /// <summary>
        /// Optional children map to null instead of throwing, but the location element itself must
        /// exist. Coordinates live in the W3C WGS84 geo namespace, so point, lat and long are
        /// looked up with that namespace.
        /// </summary>
        private Venue ExtractVenue(XElement _venue)
        {
            XNamespace geoNs = "http://www.w3.org/2003/01/geo/wgs84_pos#";

  
            Venue _v = new Venue();
            _v.Id = _venue.Element("id") == null ? null : _venue.Element("id").Value;
            _v.Name = _venue.Element("name") == null ? null : _venue.Element("name").Value;
            _v.City = _venue.Element("location").Element("city") == null ? null : _venue.Element("location").Element("city").Value;
            _v.Country = _venue.Element("location").Element("country") == null ? null : _venue.Element("location").Element("country").Value;
            _v.Postcode = _venue.Element("location").Element("postcode") == null ? null : _venue.Element("location").Element("postcode").Value;
            _v.Street = _venue.Element("location").Element("street") == null ? null : _venue.Element("location").Element("street").Value;
            // Both coordinates are null when geo:point is absent. When it is present, lat and long
            // must both exist and parse with the invariant culture, so "51.5" gives 51.5.
            _v.Latitude = _venue.Element("location").Element(geoNs + "point") == null ? null : (Double?)Convert.ToDouble(_venue.Element("location").Element(geoNs + "point").Element(geoNs + "lat").Value, CultureInfo.InvariantCulture);
            _v.Lontitude = _venue.Element("location").Element(geoNs + "point") == null ? null : (Double?)Convert.ToDouble(_venue.Element("location").Element(geoNs + "point").Element(geoNs + "long").Value, CultureInfo.InvariantCulture);

            return _v;
        }

        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                var XDocumentModel = XDocument.Parse(e.Result);

                // The query captures index and increments it as each item is projected. ToList
                // runs the projection once, in document order, so the kept events get RowNumber
                // "1", "2", and so on, with no gaps for filtered-out past events.
                int index = 1;
                UpdateEventNotification(
                    (from events in
                         (from items in XDocumentModel.Descendants("event")
                          where Convert.ToDateTime(items.Element("startDate").Value, CultureInfo.InvariantCulture) > DateTime.Now
                          select items)
                     select new LastFMModel
                     {
                         RowNumber = (index++).ToString(),
                         Id = events.Element("id").Value,
                         Title = events.Element("title").Value,
                         Description = events.Element("description").Value,
                         StartDate = Convert.ToDateTime(events.Element("startDate").Value, CultureInfo.InvariantCulture),
                         Url = events.Element("url").Value,
                         Tags = events.Element("tags") == null ? null : (from t in events.Element("tags").Elements()
                                                                         select t.Value).ToList(),
                         Artists = (from t in events.Element("artists").Elements()
                                    select t.Value).ToList(),
                         EventVenue = this.ExtractVenue(events.Element("venue")),
                         Images = this.ExtractImages(events.Descendants("image"))
                     }).ToList());

            }
            catch
            {
                this.AppErrorNotification();
            }

        }

    }
}
