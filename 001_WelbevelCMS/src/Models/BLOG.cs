namespace Welbevel.CMS.Models
{
    /// <summary>
    /// Only named by BancoEntities; rooms and sensors keep their own IMAGEM_PRINCIPAL and check
    /// SLUG against their own table.
    /// </summary>
    public class BLOG
    {
        public int ID { get; set; }
        public string SLUG { get; set; }
        public string IMAGEM_PRINCIPAL { get; set; }
    }
}
