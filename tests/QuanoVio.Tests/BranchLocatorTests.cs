/*
 * Drives the Branch Locator screen through the host's text commands and checks what it draws:
 * which branches rank nearest to a GPS fix, which route is drawn, and where the map is centred. It
 * also calls three helpers directly: the bearing between two points, the distance between two
 * points in a chosen unit, and the distance suffix added to branch names. The screen tests read
 * the map through the host's screen text, counting "(route " markers, and read the visible region
 * on the app's main loop.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuanoVio.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace QuanoVio.Tests
{
    public class BranchLocatorTests : AppTest
    {
        /// <summary>
        /// Waiting for a branch pin means the branch list has loaded onto the map before any test
        /// taps.
        /// </summary>
        void OpenLocator()
        {
            Start();
            Do("menu");
            Do("tap Branch Locator");
            See("(pin Peshawar Saddar Branch)");
        }

        /// <summary>
        /// The map is a UI object, so its visible region is read on the app's main loop rather than
        /// on the test thread.
        /// </summary>
        MapSpan Region() => OnMain(() => Host.Find<Xamarin.Forms.GoogleMaps.Map>("map").VisibleRegion);

        /// <summary>
        /// Each drawn route appears once in the screen text as "(route from -&gt; to", so the count
        /// is the number of routes on the map.
        /// </summary>
        int Routes() => Regex.Matches(Host.Screen, @"\(route ").Count;

        [Fact]
        public void NearestBranchNeedsAFixThenShowsTheNearestThreeAndRoutesToTheOneTapped()
        {
            OpenLocator();
            // With no GPS fix yet, the tap must show no nearest branch and draw no route; the
            // one-second wait gives the app time to do either.
            Do("tap Nearest Branch");
            Do("wait 1");
            DontSee("Nearest:");
            Assert.Equal(0, Routes());

            // Rawalpindi: the nearest three (6, 5, 9) are not in the list's order (5, 6, 9).
            Do("gps 33.60 73.04");
            Do("tap Nearest Branch");
            See("Nearest: Rawalpindi Saddar Branch");
            See("051-5567023");
            See("Haider Road, Saddar, Rawalpindi Cantt");
            See("Nearby: Islamabad Blue Area Branch");
            See("Nearby: Peshawar Saddar Branch");
            See("[arrowDirection.png]");
            // Route ends print with trailing zeros dropped, so the fix 33.60,73.04 shows as
            // 33.6,73.04.
            See("(route 33.6,73.04 -> 33.5973,73.0479");
            See("(pin Current Position)");
            Assert.Equal(1, Routes());
            // The map centres on the fix itself, not on the branch.
            Assert.Equal((33.60, 73.04), (Region().Center.Latitude, Region().Center.Longitude));

            // Tapping another listed branch replaces the route instead of adding one, so the count
            // stays at one.
            Do("tap Nearby: Peshawar Saddar Branch");
            See("(route 33.6,73.04 -> 34.0011,71.543");
            Assert.Equal(1, Routes());
            Do("tap Nearest: Rawalpindi Saddar Branch");
            See("(route 33.6,73.04 -> 33.5973,73.0479");

            // Near Peshawar the same three rank the other way round.
            Do("gps 34.0 71.6");
            Do("tap Nearest Branch");
            See("Nearest: Peshawar Saddar Branch");
            See("Nearby: Islamabad Blue Area Branch");
            See("Nearby: Rawalpindi Saddar Branch");
            See("(route 34,71.6 -> 34.0011,71.543");
            Assert.Equal(1, Routes());

            // A directions request that fails draws nothing, and the route shown stays.
            StaticVariables.DirectionsAPILink = Nowhere + "/maps/api/directions";
            // A tap whose directions request goes to the port where nothing answers leaves the
            // earlier Peshawar route in place.
            Do("tap Nearby: Rawalpindi Saddar Branch");
            Do("wait 1");
            See("(route 34,71.6 -> 34.0011,71.543");
            Assert.Equal(1, Routes());
        }

        [Fact]
        public void APinOrAChoiceFromAllBranchesShowsItsDetailsAndAChoiceCentresTheMap()
        {
            OpenLocator();
            Do("tap Lahore Gulberg Branch");
            See("042-35761830");
            See("68-E/1, Main Boulevard, Gulberg III, Lahore");

            // Away to another screen and back: the same page still follows a choice.
            Do("menu");
            Do("tap My Profile");
            See("[dialog] Registration Required!");
            Do("tap Create/Login Account");
            See("+92");
            Do("back");
            See("(pin Lahore Gulberg Branch)");

            foreach (var (name, phone, lat, lon) in new[] { ("Peshawar Saddar Branch", "091-5274316", 34.0011, 71.5430), ("Karachi Clifton Branch", "021-35862214", 24.8138, 67.0300) })
            {
                Do("tap All Branches");
                See("-- popup --");
                Do("tap " + name);
                See(phone, 2);
                DontSee("-- popup --");
                DontSee("042-35761830");
                var region = Region();
                // The radius is rounded to six places so that small floating-point differences
                // from the unit conversion don't break the match with 0.5 miles.
                Assert.Equal((lat, lon, 0.5), (region.Center.Latitude, region.Center.Longitude, System.Math.Round(region.Radius.Miles, 6)));
            }
        }

        [Theory]
        [InlineData(0, 0, 1, 0, 0)]
        [InlineData(0, 0, 0, 1, 90)]
        [InlineData(0, 0, -1, 0, 180)]
        [InlineData(0, 0, 0, -1, 270)]
        [InlineData(24.8497, 67.0107, 31.5120, 74.3440, 42.45)]
        [InlineData(31.5120, 74.3440, 24.8497, 67.0107, 225.93)]
        public void BearingIsTheCompassDirectionFromTheFirstPointInZeroTo360(double lat1, double lon1, double lat2, double lon2, double bearing)
        {
            // Two decimal places are compared. One degree north of the origin gives 0, one degree
            // east gives 90, and south and west give 180 and 270, so the result never goes
            // negative.
            Assert.Equal(bearing, BranchLocator.BearingBetweenLocations(new Location(lat1, lon1), new Location(lat2, lon2)), 2);
        }

        [Theory]
        [InlineData(24.8497, 67.0107, 24.8497, 67.0107, 'K', 0)]
        [InlineData(0, 0, 0, 1, 'K', 111.19)]
        [InlineData(0, 0, 0, 1, 'M', 69.09)]
        [InlineData(0, 0, 0, 1, 'N', 60.00)]
        [InlineData(24.8497, 67.0107, 31.5120, 74.3440, 'K', 1031.55)]
        public void DistanceIsInKilometresMilesOrNauticalMiles(double lat1, double lon1, double lat2, double lon2, char unit, double distance)
        {
            // One degree along the equator is about 111.19 km, 69.09 miles or 60 nautical miles,
            // and the unit letter picks which of these is returned.
            Assert.Equal(distance, MethodUtil.DistanceBetweenLocations(lat1, lon1, lat2, lon2, unit), 2);
        }

        [Fact]
        public void NamesGetTheirDistanceInKmOnlyWithAFix()
        {
            BindingClass.BranchLocatorVMs = new List<BranchLocatorVM>
            {
                new BranchLocatorVM { BranchName = "Karachi Main Branch", Lattitude = "24.8497", Longitude = "67.0107" },
                new BranchLocatorVM { BranchName = "Lahore Gulberg Branch", Lattitude = "31.5120", Longitude = "74.3440" },
            };
            string[] Names() => BindingClass.BranchLocatorVMs.Select(b => b.NameAndDistance).ToArray();

            // With no position set, the names stay bare.
            MethodUtil.AddDistanceInName();
            Assert.Equal(new[] { "Karachi Main Branch", "Lahore Gulberg Branch" }, Names());

            StaticVariables.CurrentPosition = new Location(0, 67.0107);
            // A position at latitude 0 also leaves the names bare, as the assertion shows.
            MethodUtil.AddDistanceInName();
            Assert.Equal(new[] { "Karachi Main Branch", "Lahore Gulberg Branch" }, Names());

            StaticVariables.CurrentPosition = new Location(24.8497, 67.0107);
            MethodUtil.AddDistanceInName();
            // Distances get two decimals and a thousands separator, e.g. 1,031.55, wrapped as "( …
            // Km. )" straight after the name.
            Assert.Equal(new[] { "Karachi Main Branch( 0.00 Km. )", "Lahore Gulberg Branch( 1,031.55 Km. )" }, Names());
        }
    }
}
