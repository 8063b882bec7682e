/*
 * Simple title, name and icon source record without change notification.
 */
namespace QuanoVio.ViewModal
{
    public class Currencies
    {
        public string Title { get; set; }
        public string Name { get; set; }
        public string IconSource { get; set; }
    }
}
