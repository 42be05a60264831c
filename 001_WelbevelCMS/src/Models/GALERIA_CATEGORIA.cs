/*
 * Entity for a GALERIA_CATEGORIA row that owns a collection of GALERIA items, with TITULO, two
 * bool flags and the INC/ALT audit columns.
 */
using System;
using System.Collections.Generic;

namespace Welbevel.CMS.Models
{
    public class GALERIA_CATEGORIA
    {
        public GALERIA_CATEGORIA()
        {
            // The empty HashSet gives a new category a non-null GALERIA collection that items can
            // be added to before saving.
            this.GALERIA = new HashSet<GALERIA>();
        }
    
        public int ID { get; set; }
        public bool SITUACAO { get; set; }
        public string TITULO { get; set; }
        public bool ATIVO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
    
        public virtual ICollection<GALERIA> GALERIA { get; set; }
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
