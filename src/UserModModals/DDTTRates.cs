/*
 * SQLite table model for one rate per currency and price type; Price is kept as text, not a
 * number.
 */
using SQLite;
using Xamarin.Forms;
namespace QuanoVio.UserModModals
{
   public class DDTTRates
    {
        [PrimaryKey, AutoIncrement]
        public int UID { get; set; }
        public string CurrencyCode { get; set; }
        public string Description { get; set; }
        public int? PriceType { get; set; }
        public string Price { get; set; }
        public bool? Status { get; set; }
    }
}
