namespace Welbevel.CMS.Models
{
    /// <summary>
    /// Room and sensor edits look up a BLOG with the same ID for its main image, and check SLUG
    /// against it.
    /// </summary>
    public class BLOG
    {
        public int ID { get; set; }
        public string SLUG { get; set; }
        public string IMAGEM_PRINCIPAL { get; set; }
    }
}
