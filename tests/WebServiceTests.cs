using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BelviLin.Common.API;
using BelviLin.Common.API.IPInfoDB;
using Xunit;

namespace BelviLin.Common.Tests
{
    /// <summary>
    /// Runs the web-service stand-in from stubs/ on a free port and sends the library's requests
    /// to it as their proxy.
    /// </summary>
    public class WebServiceTests
    {
        static WebServiceTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Stubs.WebServices.Start(port);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        /// <summary>
        /// The events handed to UpdateEventNotification, or null when AppErrorNotification was
        /// raised instead.
        /// </summary>
        private static List<LastFMModel> GetEvents(string location)
        {
            var answer = new TaskCompletionSource<List<LastFMModel>>();
            var lastFM = new LastFM();
            // TrySetResult lets whichever callback comes first decide and makes a second call
            // harmless, and null stands for an error.
            lastFM.UpdateEventNotification += events => answer.TrySetResult(events);
            lastFM.AppErrorNotification += () => answer.TrySetResult(null);
            lastFM.GetEvents(location, "10");
            Assert.True(answer.Task.Wait(TimeSpan.FromSeconds(10)));
            return answer.Task.Result;
        }

        [Fact]
        public void EventsOfACityAreTheFutureOnesNumberedFromOne()
        {
            List<LastFMModel> events = GetEvents("London");

            Assert.Equal(new[] { "1002", "1003", "1004" }, events.Select(e => e.Id));
            Assert.Equal(new[] { "1", "2", "3" }, events.Select(e => e.RowNumber));
            Assert.Equal(new DateTime(2099, 6, 6, 19, 30, 0), events[0].StartDate);
            Assert.Equal("Riverside Hall", events[0].EventVenue.Name);
            Assert.Equal("London", events[0].EventVenue.City);
            Assert.Equal("SE1 9PX", events[0].EventVenue.Postcode);
            Assert.Equal(51.5072, events[0].EventVenue.Latitude);
            Assert.Equal(-0.1276, events[0].EventVenue.Lontitude);
            Assert.Equal(new[] { "small", "medium", "large" }, events[0].Images.Select(i => i.Size));
            Assert.Null(events[1].Tags);
            Assert.Null(events[2].EventVenue.Latitude);
            Assert.Empty(events[2].Images);
        }

        [Fact]
        public void EventsForAnEmptyLocationRaiseAnError()
        {
            Assert.Null(GetEvents(""));
        }

        [Fact]
        public void DisplayFieldsOfEvents()
        {
            // Fixing the culture keeps the month name in ShortDate, "June", independent of the
            // machine's settings.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            List<LastFMModel> events = GetEvents("london, uk");

            Assert.Equal("Northern Wires, Kite Season", events[0].ArtistsName);
            Assert.Equal("6 June", events[0].ShortDate);
            Assert.Equal("indie, rock", events[0].TagList);
            Assert.Equal("", events[1].TagList);
            Assert.Equal("http://images.example.org/1002-small.png", events[0].SmallImage);
            Assert.Null(events[1].SmallImage);
            // These asserts expect ListImage to take the large image first, then the medium one,
            // and "/images/Music.png" when an event has no images.
            Assert.Equal("http://images.example.org/1002-large.png", events[0].ListImage);
            Assert.Equal("http://images.example.org/1003-medium.png", events[1].ListImage);
            Assert.Equal("/images/Music.png", events[2].ListImage);
        }

        [Fact]
        public void LocationOfAnAddressIsFound()
        {
            var model = new IPLocationModel();
            var changed = new List<string>();
            var answer = new TaskCompletionSource<GeoCoordinate>();
            model.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            model.LocationFound += center => answer.TrySetResult(center);
            model.AppErrorNotification += () => answer.TrySetResult(null);

            model.GetCountry("198.51.100.7");

            Assert.True(answer.Task.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(47.3667, answer.Task.Result.Latitude);
            Assert.Equal(8.55, answer.Task.Result.Longitude);
            Assert.Equal("Z\u00fcrich", model.CityName);
            Assert.Equal("CH", model.CountryCode);
            Assert.Contains("CityName", changed);
        }

        [Fact]
        public void LocationOfAnInvalidAddressRaisesAnError()
        {
            var model = new IPLocationModel();
            var failed = new TaskCompletionSource<bool>();
            model.LocationFound += center => failed.TrySetResult(false);
            model.AppErrorNotification += () => failed.TrySetResult(true);

            model.GetCountry("198.51.100");

            Assert.True(failed.Task.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(failed.Task.Result);
        }
    }
}
