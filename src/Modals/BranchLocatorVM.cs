using SQLite;

namespace QuanoVio
{
    /// <summary>
    /// A branch as the server sends it and the database stores it; NameAndDistance is the name
    /// with the distance from the current position.
    /// </summary>
    public class BranchLocatorVM
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string BranchName { get; set; }
        public string Address { get; set; }
        public string PhoneNo { get; set; }
        public string Lattitude { get; set; }
        public string Longitude { get; set; }
        public string NameAndDistance { get; set; }
    }
}
