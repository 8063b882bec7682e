/*
 * Shows a map of branches with their pins, the user's position, and one driving route at a time.
 * It offers three ways to pick a branch: tapping a pin, a nearest-three search from the stored
 * current position, and a selection that a one-second timer polls from StaticVariables. Each way
 * writes into the shared BranchLocatorPageVM, whose string flags and colours switch between the
 * pin-detail panel and the nearest-branch panel. Routes come from a directions request;
 * AddPolyLine also records the destination in SelectedPosition, which the "go there" button later
 * hands to an external maps URL.
 */
using Acr.UserDialogs;
using QuanoVio.BL;
using QuanoVio.Modals;
using QuanoVio.PopupModal;
using QuanoVio.Services;
using QuanoVio.Utilities;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Refit;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace QuanoVio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchLocator : ContentPage
    {

        /// <summary>
        /// The single route currently drawn; every path that draws or clears a route removes this
        /// one first, so at most one route is on the map.
        /// </summary>
        Polyline polyline1;
        /// <summary>
        /// The single current-position pin; both pin builders remove the old one before adding a
        /// new one.
        /// </summary>
        Pin pinCurrent;

        /// <summary>
        /// Whether the timer loop should keep going; the next tick copies it into timerRunning and
        /// returns it, so setting it false stops the loop within about a second.
        /// </summary>
        bool timercheck = true;
        /// <summary>
        /// True while a timer loop is live, so OnAppearing does not start a second one alongside
        /// the one the constructor started.
        /// </summary>
        bool timerRunning;

        /// <summary>
        /// Destination of the last route request, set even when the request then fails; latitude 0
        /// means no destination has been chosen yet.
        /// </summary>
        readonly Location SelectedPosition = new Location();

        public BranchLocator()
        {
            InitializeComponent();
            // Opens on a wide 400-mile region until a branch or the user's position is focused at
            // 0.5 miles.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(30.7040707, 70.9177406), Xamarin.Forms.GoogleMaps.Distance.FromMiles(400)), true);
            AddCustomPin();
            map.PinClicked += PinClickEvent;
            DependencyService.Get<IGPSLocationHelper>().DisplayLocationSettingsRequest();
            // A position of exactly 0,0 is treated as unknown throughout this page, so no pin is
            // drawn until a real fix is stored.
            if (StaticVariables.CurrentPosition.Latitude != 0 && StaticVariables.CurrentPosition.Longitude != 0)
            {
                SetCurrentLocationPin();
            }
            timercheck = true;
            // The timer is started here and again in OnAppearing only when none is running, so the
            // page has one polling loop.
            StartTimmer();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Coming back to the page starts the timer again, unless the last one still runs.
            timercheck = true;
            if (!timerRunning)
            {
                StartTimmer();
            }
            // The view model is static and shared, so the panel flags below reset what an earlier
            // visit left visible.
            BindingContext = BindingClass.BranchLocatorPageVM;
            BindingClass.BranchLocatorPageVM.PinClickDetailVisible = "False";
            BindingClass.BranchLocatorPageVM.NearestBranchDetailVisible = "False";
            BindingClass.BranchLocatorPageVM.BtnGoThereVisible = "False";
            BindingClass.BranchLocatorPageVM.NBranchBackground = "#ff791e";
        }



        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            timercheck = false;
        }

        /// <summary>
        /// Converts each branch's string coordinates to doubles and pins it with the branch name as
        /// label; one branch whose coordinate fails to convert ends the loop, and the branches
        /// after it get no pin.
        /// </summary>
        private void AddCustomPin()
        {
            try
            {
                if (BindingClass.BranchLocatorVMs.Count > 0)
                {
                    foreach (var item in BindingClass.BranchLocatorVMs)
                    {
                        var pin = new Pin
                        {
                            Type = PinType.Place,
                            Position = new Position(Convert.ToDouble(item.Lattitude), Convert.ToDouble(item.Longitude)),
                            Label = item.BranchName,
                            IsDraggable = false
                        };
                        map.Pins.Add(pin);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Switches to the pin-detail panel, clears any drawn route, and fills the panel from the
        /// branch whose name equals the tapped pin's label; with duplicate names the first match
        /// wins, and with no match the panel keeps its previous values.
        /// </summary>
        private void PinClickEvent(object sender, PinClickedEventArgs e)
        {

            BindingClass.BranchLocatorPageVM.NearestBranchDetailVisible = "False";
            BindingClass.BranchLocatorPageVM.BtnGoThereVisible = "False";
            BindingClass.BranchLocatorPageVM.PinClickDetailVisible = "True";
            BindingClass.BranchLocatorPageVM.NBranchBackground = "#ff791e";
            BindingClass.BranchLocatorPageVM.PinClickDetailFrameColor = "Blue";
            if (polyline1 != null)
            {
                map.Polylines.Remove(polyline1);
            }
            var branch = BindingClass.BranchLocatorVMs.Where(x => x.BranchName == e.Pin.Label).ToList();
            if (branch.Count > 0)
            {
                var branchItem = branch.FirstOrDefault();
                if (branchItem != null)
                {
                    BindingClass.BranchLocatorPageVM.Address = branchItem.Address;
                    BindingClass.BranchLocatorPageVM.Phone = branchItem.PhoneNo;
                    BindingClass.BranchLocatorPageVM.BranchName = branchItem.BranchName;
                }

            }

        }
        /// <summary>
        /// Requests driving directions from the current position to the given point and draws them
        /// as one blue line. Nothing is drawn when there is no connectivity, no known position, an
        /// empty routes, legs or steps list, or a failed request.
        /// </summary>
        private async void AddPolyLine(double lattitude, double longitude)
        {
            try
            {
                if (MethodUtil.CheckConnectivity() && StaticVariables.CurrentPosition != null
                    && StaticVariables.CurrentPosition.Latitude != 0 && StaticVariables.CurrentPosition.Longitude != 0)
                {
                    Location position = StaticVariables.CurrentPosition;

                    SelectedPosition.Latitude = lattitude;
                    SelectedPosition.Longitude = longitude;
                    // The destination is stored above before the request is awaited, so the "go
                    // there" button targets it even if no route comes back.
                    var result = await RestService.For<IRefitData>(StaticVariables.DirectionsAPILink).GetDirectionJson(position.Latitude.ToString() + "," + position.Longitude.ToString(), lattitude.ToString() + "," + longitude.ToString(), "YOUR_GOOGLE_API_KEY");


                    if (result.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        RootObjectDirections ob = JsonConvert.DeserializeObject<RootObjectDirections>(await result.Content.ReadAsStringAsync());
                        var routes = ob.routes;
                        if (routes.Count > 0)
                        {

                            List<Leg> list = routes.FirstOrDefault().legs;
                            if (list.Count > 0)
                            {

                                List<Step> steps = list.FirstOrDefault().steps;

                                if (steps.Count > 0)
                                {
                                    if (polyline1 != null)
                                    {
                                        map.Polylines.Remove(polyline1);
                                    }
                                    polyline1 = new Polyline
                                    {
                                        StrokeWidth = 7f,
                                        StrokeColor = Color.Blue
                                    };
                                    // The route is built from the first step's start and then each
                                    // step's end, which is enough for a straight-segment polyline
                                    // without decoding per-step paths.
                                    polyline1.Positions.Add(new Position(steps[0].start_location.lat, steps[0].start_location.lng));
                                    foreach (var item in steps)
                                    {
                                        polyline1.Positions.Add(new Position(item.end_location.lat, item.end_location.lng));
                                    }
                                    // The final end point was already added by the loop; this
                                    // appends it once more at the tail.
                                    polyline1.Positions.Add(new Position(steps[steps.Count - 1].end_location.lat, steps[steps.Count - 1].end_location.lng));
                                    map.Polylines.Add(polyline1);

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Checks permissions, reads a location, and on a non-zero latitude stores it globally and
        /// redraws the position pin; it does not rerun the nearest-branch search. A location
        /// service that is turned off prompts the settings request again.
        /// </summary>
        private async void GetCurrentLocation()
        {
            try
            {
                var check_Result = await MethodUtil.CheckforLocationPermissions();
                if (check_Result)
                {

                    var location = await Geolocation.GetLocationAsync();

                    if (location != null && location.Latitude != 0)
                    {
                        StaticVariables.CurrentPosition = location;
                        SetCurrentLocationPin();
                    }
                }

            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Handle not supported on device exception
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Handle not enabled on device exception
                DependencyService.Get<IGPSLocationHelper>().DisplayLocationSettingsRequest();
            }
            catch (PermissionException pEx)
            {
                // Handle permission exception
            }
            catch (Exception ex)
            {
                // Unable to get location
            }
        }
        /// <summary>
        /// Computes the initial compass bearing in degrees from the first point to the second:
        /// Atan2 gives radians in (-π, π], which are turned into degrees and shifted into [0, 360).
        /// For (0,0) to (0,1), y = sin(dLon) and x = 0, so the result is 90, due east; with both
        /// points equal, y and x are 0 and the result is 0.
        /// </summary>
        public static double BearingBetweenLocations(Location latLng1, Location latLng2)
        {
            double PI = 3.14159;
            double lat1 = latLng1.Latitude * PI / 180;
            double long1 = latLng1.Longitude * PI / 180;
            double lat2 = latLng2.Latitude * PI / 180;
            double long2 = latLng2.Longitude * PI / 180;

            double dLon = long2 - long1;

            double y = Math.Sin(dLon) * Math.Cos(lat2);
            double x = Math.Cos(lat1) * Math.Sin(lat2) - Math.Sin(lat1)
                    * Math.Cos(lat2) * Math.Cos(dLon);

            double brng = Math.Atan2(y, x);

            brng = brng * 180 / Math.PI;
            brng = (brng + 360) % 360;

            return brng;
        }

        /// <summary>
        /// Replaces the current-position pin with a flat, centred icon loaded from an embedded
        /// image; unlike AddCurrentPin it leaves the camera where it is.
        /// </summary>
        private void SetCurrentLocationPin()
        {

            if (pinCurrent != null)
            {

                map.Pins.Remove(pinCurrent);
            }
            BitmapDescriptor SetPinIconStream()
            {
                var assembly = typeof(BranchLocator).GetTypeInfo().Assembly;
                var stream = assembly.GetManifestResourceStream("QuanoVio.Images.currentLocation.png");
                return BitmapDescriptorFactory.FromStream(stream);
            }
            pinCurrent = new Pin
            {
                Flat = true,
                Type = PinType.SearchResult,
                Position = new Position(StaticVariables.CurrentPosition.Latitude, StaticVariables.CurrentPosition.Longitude),
                Label = "Current Position",
                Address = "",
                IsDraggable = false,
                Icon = SetPinIconStream(),
                Anchor = new Point(0.5, 0.5),
                Rotation = (float)BearingBetweenLocations(StaticVariables.CurrentPosition, StaticVariables.CurrentPosition)
            };
            map.Pins.Add(pinCurrent);
        }
        /// <summary>
        /// Each second, if a branch with a non-zero ID is selected and its address differs from the
        /// last one shown, the map zooms to 0.5 miles around it and the pin-detail panel is filled.
        /// Storing it as the previous item makes later ticks skip it until the selection changes.
        /// </summary>
        void StartTimmer()
        {
            timerRunning = true;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (StaticVariables.SelectedBranchItem != null && StaticVariables.SelectedBranchItem.ID != 0)
                {
                    try
                    {
                        if (StaticVariables.SelectedBranchItem.Address != StaticVariables.PrevSelectedBranchItem.Address)
                        {
                            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(Convert.ToDouble(StaticVariables.SelectedBranchItem.Lattitude), Convert.ToDouble(StaticVariables.SelectedBranchItem.Longitude)), Xamarin.Forms.GoogleMaps.Distance.FromMiles(0.5)), true);
                            BindingClass.BranchLocatorPageVM.NBranchBackground = "#ff791e";
                            BindingClass.BranchLocatorPageVM.PinClickDetailVisible = "True";
                            BindingClass.BranchLocatorPageVM.NearestBranchDetailVisible = "False";
                            BindingClass.BranchLocatorPageVM.PinClickDetailFrameColor = "Blue";
                            BindingClass.BranchLocatorPageVM.BtnGoThereVisible = "False";
                            BindingClass.BranchLocatorPageVM.BranchName = StaticVariables.SelectedBranchItem.BranchName;
                            BindingClass.BranchLocatorPageVM.Address = StaticVariables.SelectedBranchItem.Address;
                            BindingClass.BranchLocatorPageVM.Phone = StaticVariables.SelectedBranchItem.PhoneNo;
                            StaticVariables.PrevSelectedBranchItem = StaticVariables.SelectedBranchItem;

                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                return timerRunning = timercheck; // True = Repeat again, False = Stop the timer
            });
        }

        /// <summary>
        /// Pushes the branch list popup; any failure to push is swallowed.
        /// </summary>
        private async void Button_Clicked_1(object sender, EventArgs e)
        {
            try
            {
                var page = new BranchesPopup();
                await PopupNavigation.Instance.PushAsync(page);
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Finds the three branches closest to the stored position, fills the nearest panel, and
        /// routes to the closest one. With no usable position it only requests a location, and the
        /// user must tap again once that arrives.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Please Wait...");
                if (StaticVariables.CurrentPosition != null)
                {
                    if (StaticVariables.CurrentPosition.Latitude != 0 && StaticVariables.CurrentPosition.Longitude != 0)
                    {
                        List<double> listDist = new List<double>();
                        // listDist keeps branch order for index lookup, while listDist1 is sorted
                        // to read off the three smallest values.
                        List<double> listDist1 = new List<double>();

                        Location position = StaticVariables.CurrentPosition;
                        if (BindingClass.BranchLocatorVMs.Count > 0)
                        {
                            for (int i = 0; i < BindingClass.BranchLocatorVMs.Count; i++)
                            {
                                BranchLocatorVM item = BindingClass.BranchLocatorVMs[i];
                                // Only the relative order of these distances is used, so the unit
                                // passed does not change which branches are picked.
                                double dist = MethodUtil.DistanceBetweenLocations(position.Latitude, position.Longitude, Convert.ToDouble(item.Lattitude), Convert.ToDouble(item.Longitude), 'K');
                                listDist.Add(dist);
                                listDist1.Add(dist);
                            }
                        }
                        if (listDist.Count > 0)
                        {
                            BindingClass.MinDistBranches.Clear();
                            int minInd = 0;
                            int minInd2 = 0;
                            int minInd3 = 0;
                            // Three slots are read, so at least three branches are needed; with
                            // fewer, the indexing throws and the catch below only hides the
                            // loading dialog.
                            listDist1.Sort();
                            double item1 = listDist1[0];
                            // IndexOf returns the first matching position, so each branch found
                            // is marked -1, a distance none has, and two branches exactly the
                            // same distance away fill two slots.
                            minInd = listDist.IndexOf(item1);
                            listDist[minInd] = -1;
                            item1 = listDist1[1];
                            minInd2 = listDist.IndexOf(item1);
                            listDist[minInd2] = -1;
                            item1 = listDist1[2];
                            minInd3 = listDist.IndexOf(item1);
                            BindingClass.MinDistBranches.Add(BindingClass.BranchLocatorVMs[minInd]);
                            BindingClass.MinDistBranches.Add(BindingClass.BranchLocatorVMs[minInd2]);
                            BindingClass.MinDistBranches.Add(BindingClass.BranchLocatorVMs[minInd3]);
                            if (BindingClass.MinDistBranches.Count > 0)
                            {
                                var BranchLocatorVM = BindingClass.MinDistBranches[0];
                                BindingClass.BranchLocatorPageVM.NearestBranchName = "Nearest: " + BranchLocatorVM.BranchName;
                                BindingClass.BranchLocatorPageVM.NearestBranchContact = BranchLocatorVM.PhoneNo;
                                BindingClass.BranchLocatorPageVM.NearestBranchAddress = BranchLocatorVM.Address;
                                // AddPolyLine is async void and not awaited, so the loading dialog
                                // is hidden before the route arrives.
                                AddPolyLine(Convert.ToDouble(BranchLocatorVM.Lattitude), Convert.ToDouble(BranchLocatorVM.Longitude));
                                StaticVariables.SelectedBranchItem = null;
                                // Clearing the selection and resetting the previous item to a new
                                // one stops the timer from redrawing the pin panel, and makes the
                                // next selection compare against this fresh item rather than the
                                // branch shown before.
                                StaticVariables.PrevSelectedBranchItem = new BranchLocatorVM();
                                var BranchLocatorVM1 = BindingClass.MinDistBranches[1];
                                BindingClass.BranchLocatorPageVM.FirstNeareby = "Nearby: " + BranchLocatorVM1.BranchName;
                                var BranchLocatorVM2 = BindingClass.MinDistBranches[2];
                                BindingClass.BranchLocatorPageVM.SecondNearby = "Nearby: " + BranchLocatorVM2.BranchName;
                                BindingClass.BranchLocatorPageVM.NearestBranchDetailVisible = "True";
                                BindingClass.BranchLocatorPageVM.BtnGoThereVisible = "True";
                                BindingClass.BranchLocatorPageVM.PinClickDetailVisible = "False";
                                // The first nearby frame is highlighted; "#183884" marks the
                                // closest branch in the header, while the other handlers use
                                // "#ff791e".
                                BindingClass.BranchLocatorPageVM.NBranchBackground = "#183884";
                                BindingClass.BranchLocatorPageVM.NearestFirstFrameBackground = "Blue";
                                BindingClass.BranchLocatorPageVM.NearestThrdFrameBackground = "Black";
                                BindingClass.BranchLocatorPageVM.NearestSecondFrameBackground = "Black";

                            }
                        }

                        AddCurrentPin();

                    }
                    else
                    {
                        GetCurrentLocation();
                    }
                }
                else
                {
                    GetCurrentLocation();
                }
                UserDialogs.Instance.HideLoading();

            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Routes to the second-nearest branch from the list the nearest search filled, highlights
        /// its frame, and recentres on the user; the loading dialog closes when the using block
        /// ends, before the route is drawn.
        /// </summary>
        private void ClickGestureRecognizer_Clicked(object sender, EventArgs e)
        {
            using (var progress = UserDialogs.Instance.Loading("Please Wait.."))
            {
                if (StaticVariables.CurrentPosition != null && StaticVariables.CurrentPosition.Latitude != 0 && StaticVariables.CurrentPosition.Longitude != 0)
                {
                    var BranchLocatorVM = BindingClass.MinDistBranches[1];
                    if (BranchLocatorVM != null)
                    {
                        AddPolyLine(Convert.ToDouble(BranchLocatorVM.Lattitude), Convert.ToDouble(BranchLocatorVM.Longitude));

                        BindingClass.BranchLocatorPageVM.NearestSecondFrameBackground = "Blue";
                        BindingClass.BranchLocatorPageVM.NearestThrdFrameBackground = "Black";
                        BindingClass.BranchLocatorPageVM.NearestFirstFrameBackground = "Black";
                        BindingClass.BranchLocatorPageVM.NBranchBackground = "#ff791e";
                    }
                    AddCurrentPin();
                }
            }
        }
        /// <summary>
        /// Like SetCurrentLocationPin, but also zooms the camera to 0.5 miles around the user; it
        /// reads StaticVariables.CurrentPosition without a null check, so callers check it first.
        /// </summary>
        void AddCurrentPin()
        {
            BitmapDescriptor SetPinIconStream()
            {
                var assembly = typeof(BranchLocator).GetTypeInfo().Assembly;
                var stream = assembly.GetManifestResourceStream("QuanoVio.Images.currentLocation.png");
                return BitmapDescriptorFactory.FromStream(stream);
            }
            if (pinCurrent != null)
            {

                map.Pins.Remove(pinCurrent);
            }
            pinCurrent = new Pin
            {
                Flat = true,
                Type = PinType.SearchResult,
                Position = new Position(StaticVariables.CurrentPosition.Latitude, StaticVariables.CurrentPosition.Longitude),
                Label = "Current Position",
                Address = "",
                IsDraggable = false,
                Icon = SetPinIconStream(),
                Anchor = new Point(0.5, 0.5),
                Rotation = (float)BearingBetweenLocations(StaticVariables.CurrentPosition, StaticVariables.CurrentPosition)
            };
            map.Pins.Add(pinCurrent);
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(StaticVariables.CurrentPosition.Latitude, StaticVariables.CurrentPosition.Longitude), Xamarin.Forms.GoogleMaps.Distance.FromMiles(0.5)), true);
        }

        /// <summary>
        /// Same as the handler above for the third-nearest branch, highlighting the third frame.
        /// </summary>
        private void ClickGestureRecognizer_Clicked_1(object sender, EventArgs e)
        {
            using (var progress = UserDialogs.Instance.Loading("Please Wait.."))
            {
                if (StaticVariables.CurrentPosition != null && StaticVariables.CurrentPosition.Latitude != 0 && StaticVariables.CurrentPosition.Longitude != 0)
                {
                    var BranchLocatorVM = BindingClass.MinDistBranches[2];
                    if (BranchLocatorVM != null)
                    {
                        AddPolyLine(Convert.ToDouble(BranchLocatorVM.Lattitude), Convert.ToDouble(BranchLocatorVM.Longitude));

                        BindingClass.BranchLocatorPageVM.NearestThrdFrameBackground = "Blue";
                        BindingClass.BranchLocatorPageVM.NearestFirstFrameBackground = "Black";
                        BindingClass.BranchLocatorPageVM.NearestSecondFrameBackground = "Black";
                        BindingClass.BranchLocatorPageVM.NBranchBackground = "#ff791e";
                    }
                    AddCurrentPin();
                }
            }
        }

        /// <summary>
        /// Same pattern for the nearest branch, with the "#183884" header colour, and exceptions
        /// are swallowed here.
        /// </summary>
        private void ClickGestureRecognizer_Clicked_2(object sender, EventArgs e)
        {
            try
            {
                using (var progress = UserDialogs.Instance.Loading("Please Wait.."))
                {
                    if (StaticVariables.CurrentPosition != null && StaticVariables.CurrentPosition.Latitude != 0 && StaticVariables.CurrentPosition.Longitude != 0)
                    {
                        var BranchLocatorVM = BindingClass.MinDistBranches[0];
                        if (BranchLocatorVM != null)
                        {
                            AddPolyLine(Convert.ToDouble(BranchLocatorVM.Lattitude), Convert.ToDouble(BranchLocatorVM.Longitude));

                            BindingClass.BranchLocatorPageVM.NearestFirstFrameBackground = "Blue";
                            BindingClass.BranchLocatorPageVM.NearestThrdFrameBackground = "Black";
                            BindingClass.BranchLocatorPageVM.NearestSecondFrameBackground = "Black";
                            BindingClass.BranchLocatorPageVM.NBranchBackground = "#183884";
                        }
                        AddCurrentPin();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens external driving directions to the last route destination; nothing happens until a
        /// route has been requested or when no app can open the URL.
        /// </summary>
        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            if (SelectedPosition.Latitude != 0)
            {
                // The coordinates are joined with a comma into the destination parameter of the
                // directions URL.
                string loc = SelectedPosition.Latitude.ToString() + "," + SelectedPosition.Longitude.ToString();
                var uri = new Uri("https://www.google.com/maps/dir/?api=1&destination=" + loc + "&travelmode=driving");
                if (await Launcher.CanOpenAsync(uri))
                    await Launcher.OpenAsync(uri);
            }
        }
    }
}
