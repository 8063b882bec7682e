using System.Collections.Generic;

namespace QuanoVio.BL
{
    /// <summary>
    /// The directions API's answer: routes, each with legs, each with steps from start_location to
    /// end_location.
    /// </summary>
    public class RootObjectDirections
    {
        public List<Route> routes { get; set; } = new List<Route>();
    }

    public class Route
    {
        public List<Leg> legs { get; set; } = new List<Leg>();
    }

    public class Leg
    {
        public List<Step> steps { get; set; } = new List<Step>();
    }

    public class Step
    {
        public StepLocation start_location { get; set; }
        public StepLocation end_location { get; set; }
    }

    public class StepLocation
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }
}
