/*
 * An Id and Nome with a Selected flag, nothing more.
 */
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public class PaginasDto
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public bool Selected { get; set; }
    }
}
