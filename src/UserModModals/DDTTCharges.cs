/*
 * SQLite table model for one charge entry: price type, charge type, currency, description and
 * amount, plus status and audit fields. Most columns are nullable, so any of them can hold no
 * value.
 */
using SQLite;
using System;
using Xamarin.Forms;

namespace QuanoVio.UserModModals
{
    public class DDTTCharges
    {
        /// <summary>
        /// SQLite assigns UID when the row is inserted.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int UID { get; set; }
        public int? PriceType { get; set; }
        public int? FK_ChargesType { get; set; }
        public string CurrencyCode { get; set; }
        public string Description { get; set; }
        public decimal? Charges { get; set; }
        public bool? Status { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
