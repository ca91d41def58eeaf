// Stand-in for the phone platform's System.Device.Location.GeoCoordinate, which .NET does not
// ship: it holds the latitude and longitude that IPLocationModel hands on with LocationFound.
namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            this.Latitude = latitude;
            this.Longitude = longitude;
        }

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
    }
}
