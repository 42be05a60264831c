using System;

namespace Welbevel.CMS.Models
{
    /// <summary>
    /// Entity for a FAQ row with TITULO, DESCRICAO and an integer ORDEM. Like the other content
    /// entities, it has ATIVO and SITUACAO flags, INC/ALT audit columns and two USUARIO
    /// navigations.
    /// </summary>
    public class FAQ
    {
        public int ID { get; set; }
        public string TITULO { get; set; }
        public string DESCRICAO { get; set; }
        public int ORDEM { get; set; }
        public bool SITUACAO { get; set; }
        public bool ATIVO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
    
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
