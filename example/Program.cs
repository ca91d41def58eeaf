/*
 * Runs the library end to end from the console. It stops early when the licence is a trial whose
 * period has expired. Otherwise it looks up the IP address with IPLocationModel, fetches events
 * near the location with LastFM, and saves the fetched events through ListStorage before reading
 * them back. Each lookup answers through events, and a ManualResetEventSlim set by both the
 * success and the error handler lets Main wait before the next step. The collection filled in the
 * events handler is what gets saved at the end.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using BelviLin.Common.API;
using BelviLin.Common.API.IPInfoDB;
using BelviLin.Common.License;

namespace BelviLin.Common.Example
{
    /// <summary>
    /// Runs every job of the library as a phone app would:
    /// dotnet run --project example -- "&lt;location&gt;" &lt;IP address&gt;
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: dotnet run --project example -- \"<location>\" <IP address>");
                return;
            }

            string location = args[0];
            string ipAddress = args[1];

            var license = new LicenseServices();
            // Because && short-circuits, a paid licence never reaches the period check, so only a
            // trial can end the run here.
            if (license.DetermineIsTrail() && license.CheckTrialPeriodExpired())
            {
                Console.WriteLine("The trial period has run out.");
                return;
            }

            // Both handlers below set it, so the wait ends on a result or an error alike.
            var located = new ManualResetEventSlim();
            var model = new IPLocationModel();
            model.LocationFound += center =>
            {
                Console.WriteLine("Location: {0}, {1}, {2} ({3}, {4})", model.CityName, model.RegionName, model.CountryName, center.Latitude, center.Longitude);
                located.Set();
            };
            model.AppErrorNotification += () =>
            {
                Console.WriteLine("Error: no location found for {0}", ipAddress);
                located.Set();
            };
            model.GetCountry(ipAddress);
            Wait(located, "the location");

            var events = new ObservableCollection<LastFMModel>();
            var fetched = new ManualResetEventSlim();
            var lastFM = new LastFM();
            lastFM.UpdateEventNotification += list =>
            {
                foreach (LastFMModel e in list)
                {
                    Console.WriteLine("{0}. {1} - {2}", e.RowNumber, e.Title, e.ArtistsName);
                    Console.WriteLine("   {0} {1} {2}, {3}, {4}", e.Day, e.ShortDate, e.Time, e.EventVenue.Name, e.EventVenue.City);
                    Console.WriteLine("   tags: {0}; image: {1}", e.TagList, e.ListImage);
                    events.Add(e);
                }
                fetched.Set();
            };
            lastFM.AppErrorNotification += () =>
            {
                Console.WriteLine("Error: no events found near \"{0}\"", location);
                fetched.Set();
            };
            // The location is percent-escaped first, so "New York" is handed over as "New%20York".
            lastFM.GetEvents(Uri.EscapeDataString(location), "10");
            Wait(fetched, "the events");

            IListStorage storage = new ListStorage();
            // The count printed after "loaded" is what LoadData returns for the same key "events",
            // not the in-memory count.
            storage.SaveData("events", events);
            Console.WriteLine("Saved {0} events, loaded {1}", events.Count, storage.LoadData<LastFMModel>("events").Count);
        }

        private static void Wait(ManualResetEventSlim answered, string what)
        {
            // A timeout is only reported, and Main carries on to the next step either way.
            if (answered.Wait(TimeSpan.FromSeconds(10)) == false)
            {
                Console.WriteLine("Error: no answer for {0} in time", what);
            }
        }
    }
}
