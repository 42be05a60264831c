/*
 * Entity for a PAGINA row with ID and NOME, owning the BANNER rows whose PAGINA_ID points to it.
 */
using System.Collections.Generic;

namespace Welbevel.CMS.Models
{
    public class PAGINA
    {
        public PAGINA()
        {
            this.BANNER = new HashSet<BANNER>();
        }
    
        public int ID { get; set; }
        public string NOME { get; set; }
    
        public virtual ICollection<BANNER> BANNER { get; set; }
    }
}
