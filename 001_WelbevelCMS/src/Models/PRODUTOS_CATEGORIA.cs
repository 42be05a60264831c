/*
 * Entity for a PRODUTOS_CATEGORIA row with TITULO, LOGO, DESCRICAO and SLUG strings and the
 * INC/ALT audit columns, owning the collection of PRODUTOS linked to it.
 */
using System;
using System.Collections.Generic;

namespace Welbevel.CMS.Models
{
    public class PRODUTOS_CATEGORIA
    {
        public PRODUTOS_CATEGORIA()
        {
            // Starting with an empty set keeps PRODUTOS non-null on new instances.
            this.PRODUTOS = new HashSet<PRODUTOS>();
        }
    
        public int ID { get; set; }
        public string TITULO { get; set; }
        public string LOGO { get; set; }
        public string DESCRICAO { get; set; }
        public string SLUG { get; set; }
        public bool SITUACAO { get; set; }
        public bool ATIVO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
    
        public virtual ICollection<PRODUTOS> PRODUTOS { get; set; }
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
