// Stand-in for the phone platform's Microsoft.Phone.Marketplace.LicenseInformation, the app
// store's licence flag. No store can be asked here, so the app always counts as unpaid.
namespace Microsoft.Phone.Marketplace
{
    public class LicenseInformation
    {
        public bool IsTrial()
        {
            return true;
        }
    }
}
