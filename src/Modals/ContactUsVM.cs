using SQLite;

namespace QuanoVio
{
    /// <summary>
    /// One office of the Contact us page, as the server sends it and the database stores it.
    /// </summary>
    public class ContactUsVM
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Title { get; set; }
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
