/*
 * Plain data record for one charge entry, kept in lists such as BindingClass.chargesVMs; it has no
 * change notification, so bound views do not refresh on later edits.
 */
using System;

namespace QuanoVio.ViewModal
{
    public class ChargesVM
    {
        public int UID { get; set; }
        /// <summary>
        /// Nullable fields let a row leave the price type, charge amount, status and audit values
        /// absent.
        /// </summary>
        public Nullable<int> PriceType { get; set; }
        public Nullable<int> FK_ChargesType { get; set; }
        public string CurrencyCode { get; set; }
        public string Description { get; set; }
        public Nullable<decimal> Charges { get; set; }
        public Nullable<bool> Status { get; set; }
        public Nullable<int> CreatedBy { get; set; }
        public Nullable<System.DateTime> CreatedDate { get; set; }
        public Nullable<int> ModifiedBy { get; set; }
        public Nullable<System.DateTime> ModifiedDate { get; set; }
    }
}
