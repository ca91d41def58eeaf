using BelviLin.Common.License;
using Xunit;

namespace BelviLin.Common.Tests
{
    public class LicenseServicesTests
    {
        [Fact]
        public void TrialRunsWithinItsPeriodAndExpiresAfterIt()
        {
            // The first call starts the clock, unless an earlier run on this machine already did.
            Assert.False(new LicenseServices(3650).CheckTrialPeriodExpired());
            Assert.False(new LicenseServices(3650).CheckTrialPeriodExpired());

            Assert.True(new LicenseServices(0).CheckTrialPeriodExpired());
        }

        [Fact]
        public void StoreReportsTrial()
        {
            Assert.True(new LicenseServices().DetermineIsTrail());
        }
    }
}
