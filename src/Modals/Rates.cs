using SQLite;

namespace QuanoVio.Modals
{
    /// <summary>
    /// The rates API's answer: Root { RootObject { Code, Data { Date_time, Rates } } }.
    /// </summary>
    public class Root
    {
        public RootObject RootObject { get; set; }
    }

    public class RootObject
    {
        public int Code { get; set; }
        public Data Data { get; set; }
    }

    public class Data
    {
        public string Date_time { get; set; }
        public System.Collections.Generic.List<Rate> Rates { get; set; }
    }

    public class Rate
    {
        public string Currency_code { get; set; }
        public string Currency_name { get; set; }
        public string High { get; set; }
        public string Low { get; set; }
    }

    /// <summary>
    /// Stored copy of one rate, so the rates can be shown offline.
    /// </summary>
    public class ForexRatesDBModal
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string currency_code { get; set; }
        public string currency_name { get; set; }
        public double high { get; set; }
        public double low { get; set; }
        public string date_time { get; set; }
    }
}
