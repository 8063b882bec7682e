using System;

namespace QuanoVio.ViewModal
{
    /// <summary>
    /// Plain record for one rate row. Price is held as text while PriceType is a nullable number.
    /// </summary>
    public class DDTTRatesVM
    {
        public int UID { get; set; }
        public string CurrencyCode { get; set; }
        public string Description { get; set; }
        public Nullable<int> PriceType { get; set; }
        public string Price { get; set; }
        public Nullable<bool> Status { get; set; }
    }
}
