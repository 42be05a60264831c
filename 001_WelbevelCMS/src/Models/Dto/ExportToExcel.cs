/*
 * One export row holding Nome, Email and Telefone as strings.
 */
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public class ExportToExcel
    {
        public string Nome { get; set; }
        public string Email { get; set; }
        public string Telefone { get; set; }
    }
}
