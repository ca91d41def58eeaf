/*
 * Looks up the place behind an IP address by downloading an XML reply from the IPInfoDB city
 * endpoint, then copies its fields into string properties that raise change notifications.
 * GetCountry only starts the download. The completion handler parses the reply, sets each
 * property, and then raises LocationFound with a coordinate built from the latitude and longitude
 * strings. A failure in either step raises the parameterless AppErrorNotification instead. Callers
 * are expected to subscribe to LocationFound and AppErrorNotification before calling GetCountry.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Net;
using System.Web;
using System.Xml.Linq;
using System.Device.Location;
using System.Globalization;

namespace BelviLin.Common.API.IPInfoDB
{
    public class IPLocationModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each property below keeps a backing field and raises PropertyChanged only when the new
        /// value differs by string equality. A second lookup that returns the same city therefore
        /// fires nothing for that property.
        /// </summary>
        private string _statusCode;
        public string StatusCode
        {
            get
            {
                return _statusCode;
            }
            set
            {
                if (value != _statusCode)
                {
                    _statusCode = value;
                    NotifyPropertyChanged("StatusCode");
                }
            }
        }

        private string _ipAddress;
        public string IPAddress
        {
            get
            {
                return _ipAddress;
            }
            set
            {
                if (value != _ipAddress)
                {
                    _ipAddress = value;
                    NotifyPropertyChanged("IPAddress");
                }
            }
        }

        private string _countryCode;
        public string CountryCode
        {
            get
            {
                return _countryCode;
            }
            set
            {
                if (value != _countryCode)
                {
                    _countryCode = value;
                    NotifyPropertyChanged("CountryCode");
                }
            }
        }

        private string _countryName;
        public string CountryName
        {
            get
            {
                return _countryName;
            }
            set
            {
                if (value != _countryName)
                {
                    _countryName = value;
                    NotifyPropertyChanged("CountryName");
                }
            }
        }

        private string _regionName;
        public string RegionName
        {
            get
            {
                return _regionName;
            }
            set
            {
                if (value != _regionName)
                {
                    _regionName = value;
                    NotifyPropertyChanged("RegionName");
                }
            }
        }

        private string _cityName;
        public string CityName
        {
            get
            {
                return _cityName;
            }
            set
            {
                if (value != _cityName)
                {
                    _cityName = value;
                    NotifyPropertyChanged("CityName");
                }
            }
        }

        private string _zipCode;
        public string ZipCode
        {
            get
            {
                return _zipCode;
            }
            set
            {
                if (value != _zipCode)
                {
                    _zipCode = value;
                    NotifyPropertyChanged("ZipCode");
                }
            }
        }

        /// <summary>
        /// Kept as the raw response text. It is parsed to a double with the invariant culture only
        /// when LocationFound is raised.
        /// </summary>
        private string _latitude;
        public string Latitude
        {
            get
            {
                return _latitude;
            }
            set
            {
                if (value != _latitude)
                {
                    _latitude = value;
                    NotifyPropertyChanged("Latitude");
                }
            }
        }

        private string _longitude;
        public string Longitude
        {
            get
            {
                return _longitude;
            }
            set
            {
                if (value != _longitude)
                {
                    _longitude = value;
                    NotifyPropertyChanged("Longitude");
                }
            }
        }

        /// <summary>
        /// The download handler never assigns this, so it keeps whatever a caller set.
        /// </summary>
        private string _timeZone;
        public string TimeZone
        {
            get
            {
                return _timeZone;
            }
            set
            {
                if (value != _timeZone)
                {
                    _timeZone = value;
                    NotifyPropertyChanged("TimeZone");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copying the event to a local first means a handler that unsubscribes between the
            // null check and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (null != propertyChanged)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns at once, and results arrive later through the completion handler. Each call
        /// creates its own WebClient and attaches the handler to that client only.
        /// </summary>
        public void GetCountry(string ipAddress)
        {
            try
            {
                // Requests XML output, which the completion handler parses with XDocument.
                var _url = string.Format("http://api.ipinfodb.com/v3/ip-city/?key=YOUR_IPINFODB_API_KEY&ip={0}&format=xml", ipAddress);
                // UTF-8 decoding keeps non-ASCII place names intact.
                var webClient = new WebClient
                {
                    Encoding = Encoding.UTF8
                };

                webClient.DownloadStringAsync(new Uri(_url));
                webClient.DownloadStringCompleted += webClient_DownloadStringCompleted;

            }
            catch
            {
                // Errors from building the URI or starting the request go through the same event
                // as parse errors.
                this.AppErrorNotification();
            }

        }
        /// <summary>
        /// Carries only the coordinate. Subscribers read the text fields from this object's
        /// properties, which are all set before it fires.
        /// </summary>
        public delegate void LocationFoundNotification(GeoCoordinate Center);
        public event LocationFoundNotification LocationFound;
        /// <summary>
        /// Takes no arguments, so subscribers learn only that a lookup failed, not why.
        /// </summary>
        public delegate void ErrorNotification();
        public event ErrorNotification AppErrorNotification;

        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                // e.Result throws if the download failed or was cancelled. That lands in the catch
                // and raises AppErrorNotification.
                var XDocumentModel = XDocument.Parse(e.Result);
                // Elements() on the document yields just the root, so each query reads one child
                // of the root. A missing child makes .Value throw, which stops the remaining
                // assignments. Names are HTML-decoded so that entities such as "&amp;" become "&".
                this.CityName = HttpUtility.HtmlDecode((from items in XDocumentModel.Elements()
                         select items.Element("cityName").Value).FirstOrDefault());

                // Properties are set one at a time, each raising its own notification. A listener
                // can therefore observe some fields updated and others still holding the previous
                // lookup.
                this.IPAddress = (from items in XDocumentModel.Elements()
                         select items.Element("ipAddress").Value).FirstOrDefault();

                this.StatusCode = (from items in XDocumentModel.Elements()
                         select items.Element("statusCode").Value).FirstOrDefault();

                this.CountryCode = (from items in XDocumentModel.Elements()
                         select items.Element("countryCode").Value).FirstOrDefault();

                this.CountryName = HttpUtility.HtmlDecode((from items in XDocumentModel.Elements()
                         select items.Element("countryName").Value).FirstOrDefault());

                this.RegionName = HttpUtility.HtmlDecode((from items in XDocumentModel.Elements()
                         select items.Element("regionName").Value).FirstOrDefault());

                this.ZipCode = (from items in XDocumentModel.Elements()
                         select items.Element("zipCode").Value).FirstOrDefault();

                this.Latitude = (from items in XDocumentModel.Elements()
                         select items.Element("latitude").Value).FirstOrDefault();

				this.Longitude = (from items in XDocumentModel.Elements()
 				         select items.Element("longitude").Value).FirstOrDefault();

                // The invariant culture makes "48.8566" parse as 48.8566 even when the phone uses
                // a comma decimal separator. GeoCoordinate throws for latitude outside -90..90 or
                // longitude outside -180..180, and that also ends in AppErrorNotification.
                LocationFound(new GeoCoordinate(Convert.ToDouble(this.Latitude, CultureInfo.InvariantCulture), Convert.ToDouble(this.Longitude, CultureInfo.InvariantCulture)));
            }
            catch
            {
                AppErrorNotification();
            }
        }

    }
}
