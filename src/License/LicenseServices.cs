/*
 * Answers two licensing questions: whether the Marketplace reports a trial license, and whether a
 * locally tracked trial period has passed. The period is measured from a UTC timestamp stored in
 * isolated application settings the first time CheckTrialPeriodExpired runs. The timestamp is
 * never reset afterwards.
 */
using System;
using Microsoft.Phone.Marketplace;
using System.IO.IsolatedStorage;

namespace BelviLin.Common.License
{
    public class LicenseServices
    {

        private const string FirstLauchDateKey = "FirstLaunchDate";
        /// <summary>
        /// Three days by default. The int constructor takes a day count instead.
        /// </summary>
        TimeSpan TrialPeriodLength;


        public LicenseServices()
        {
            TrialPeriodLength = TimeSpan.FromDays(3);
        }

        public LicenseServices(int trialPeriod)
        {
            TrialPeriodLength = TimeSpan.FromDays(trialPeriod);
        }



        /// <summary>
        /// The first call records the current time and returns false. Later calls compare elapsed
        /// UTC time, so with 3 days a check 3 days and 1 second after the first launch returns
        /// true. A check at exactly 3 days still returns false.
        /// </summary>
        public bool CheckTrialPeriodExpired()
        {
            IsolatedStorageSettings Settings = IsolatedStorageSettings.ApplicationSettings;

            DateTime firstLaunch;

            if (Settings.TryGetValue(FirstLauchDateKey, out firstLaunch))
            {
                TimeSpan elapsedSinceFirstLaunch = DateTime.UtcNow.Subtract(firstLaunch);

                if (elapsedSinceFirstLaunch > TrialPeriodLength)
                {
                    //trial time Expired!
                    return true;
                }
            }
            else
            {
                Settings.Add(FirstLauchDateKey, DateTime.UtcNow);
                Settings.Save();
            }

            return false;

        }

        public bool DetermineIsTrail()
        {

            LicenseInformation li = new LicenseInformation();
            return li.IsTrial();

        }

    }
}
