namespace Welbevel.CMS.Models
{
    /// <summary>
    /// Only named as a type (BancoEntities and USUARIO); no member of it is read.
    /// </summary>
    public class BLOG_CATEGORIA
    {
    }
}
