/*
 * Plain display model for one order row in a list. Every property is a string with a default, so a
 * row shows placeholder values for anything the caller leaves unset.
 */
namespace QuanoVio.UserModModals
{
    public class MyOrderListView
    {
        public string OrderBackground { get; set; } = "White";
        public string Amount_get_pay { get; set; } = "0.0";
        public string Currency { get; set; } = "USD";
        /// <summary>
        /// Amount starts as "0" while Amount_get_pay starts as "0.0".
        /// </summary>
        public string Amount { get; set; } = "0";
        public string Status { get; set; } = "Pending";
        public string Time { get; set; } = "00:00 AM";
        public string Date { get; set; } = "01 Jan 2019";
        public string PreferredBranch { get; set; } = "0";
        public string OrderNo { get; set; } = "0";
        /// <summary>
        /// OrderType and Comments default to empty text rather than null.
        /// </summary>
        public string OrderType { get; set; } = "";
        public string Comments { get; set; } = "";
    }
}
