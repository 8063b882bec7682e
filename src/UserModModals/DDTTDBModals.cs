/*
 * Two SQLite table rows keyed by an auto-incremented UID. Every other column is a string or a
 * nullable type, so a missing value is stored as NULL rather than as a default.
 */
using System;
using SQLite;

namespace QuanoVio.UserModModals
{
    /// <summary>
    /// Table rows shaped like DDTTRates.
    /// </summary>
    public class DDTTRatesDBModal
    {
        /// <summary>
        /// UID stays 0 on a new object until SQLite assigns it on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int UID { get; set; }
        public string CurrencyCode { get; set; }
        public string Description { get; set; }
        public int? PriceType { get; set; }
        public string Price { get; set; }
        public bool? Status { get; set; }
    }

    /// <summary>
    /// Table rows shaped like DDTTCharges.
    /// </summary>
    public class DDTTServiceChargesDBModal
    {
        [PrimaryKey, AutoIncrement]
        public int UID { get; set; }
        public int? PriceType { get; set; }
        public int? FK_ChargesType { get; set; }
        public string CurrencyCode { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Charges is a number here, while the rate's Price above is kept as text.
        /// </summary>
        public decimal? Charges { get; set; }
        public bool? Status { get; set; }
        public int? CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
