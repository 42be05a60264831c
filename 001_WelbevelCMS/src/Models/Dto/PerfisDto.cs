/*
 * An Id and Tipo with a Delete flag, nothing more.
 */
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public class PerfisDto
    {
        public int Id { get; set; }
        public string Tipo { get; set; }
        public bool Delete { get; set; }
    }
}
