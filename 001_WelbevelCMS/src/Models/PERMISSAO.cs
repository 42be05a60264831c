/*
 * Entity for a PERMISSAO row with a TIPO string, holding collections of the USUARIO_MODULO and
 * USUARIO rows linked to it, both started as empty sets.
 */
using System.Collections.Generic;

namespace Welbevel.CMS.Models
{
    public class PERMISSAO
    {
        public PERMISSAO()
        {
            this.USUARIO_MODULO = new HashSet<USUARIO_MODULO>();
            this.USUARIO = new HashSet<USUARIO>();
        }
    
        public int ID { get; set; }

        public string TIPO { get; set; }
    
        public virtual ICollection<USUARIO_MODULO> USUARIO_MODULO { get; set; }
        public virtual ICollection<USUARIO> USUARIO { get; set; }
    }
}
