/*
 * Entity for a MODULO row with NOME, VALOR and a VISIVEL flag, owning the USUARIO_MODULO rows that
 * reference it.
 */
using System.Collections.Generic;

namespace Welbevel.CMS.Models
{
    public class MODULO
    {
        public MODULO()
        {
            // The empty set lets new instances take links at once, without a null check.
            this.USUARIO_MODULO = new HashSet<USUARIO_MODULO>();
        }
    
        public int ID { get; set; }
        public string NOME { get; set; }
        public string VALOR { get; set; }
        public bool VISIVEL { get; set; }
        public bool SITUACAO { get; set; }
    
        public virtual ICollection<USUARIO_MODULO> USUARIO_MODULO { get; set; }
    }
}
