using System.Collections.Generic;
using SQLite;

namespace QuanoVio
{
    /// <summary>
    /// One news item with its images; Image[i] and ImagePath[i] belong together. RefNumber links
    /// the stored item to its stored images.
    /// </summary>
    public class NewsAndPromotionsVM
    {
        public int ID { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }
        public string ReleaseDate { get; set; }
        public List<byte[]> Image { get; set; } = new List<byte[]>();
        public List<string> ImagePath { get; set; } = new List<string>();
        public string RefNumber { get; set; }
    }

    /// <summary>
    /// The news items shown on the news page.
    /// </summary>
    public class NewsList : List<NewsAndPromotionsVM>
    {
    }

    public class NewsAndPromotionsDBModal
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }
        public string ReleaseDate { get; set; }
        public string refNumber { get; set; }
    }

    public class NewsAndPromotionsMediaModal
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public byte[] Image { get; set; }
        public string ImagePath { get; set; }
        public string refNumber { get; set; }
    }

    /// <summary>
    /// A news item the user deleted, matched on Header and Description so it stays hidden.
    /// </summary>
    public class DeletedNewsList
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Header { get; set; }
        public string Description { get; set; }
    }
}
