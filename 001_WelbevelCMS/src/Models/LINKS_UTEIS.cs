/*
 * Entity for a LINKS_UTEIS row with IMAGEM, TITULO and LINK strings, an integer ORDEM, two bool
 * flags, INC/ALT audit columns and two USUARIO navigations.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class LINKS_UTEIS
    {
        public int ID { get; set; }
        public bool SITUACAO { get; set; }
        public string IMAGEM { get; set; }
        public string TITULO { get; set; }
        public string LINK { get; set; }
        public int ORDEM { get; set; }
        public bool ATIVO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public int USERINC { get; set; }
        /// <summary>
        /// USERALT and DATAALT are nullable, unlike their required INC counterparts.
        /// </summary>
        public Nullable<int> USERALT { get; set; }
    
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
