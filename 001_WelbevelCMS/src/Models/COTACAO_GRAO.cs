/*
 * Entity for a COTACAO_GRAO row with a nullable PRECO and a collection of COTACAO_GRAO_HISTORICO
 * rows that point back through COTACAO_GRAO_ID.
 */
using System;
using System.Collections.Generic;

namespace Welbevel.CMS.Models
{
    public class COTACAO_GRAO
    {
        public COTACAO_GRAO()
        {
            // Starting the collection as an empty HashSet lets callers add history entries to a
            // new instance without a null check.
            this.COTACAO_GRAO_HISTORICO = new HashSet<COTACAO_GRAO_HISTORICO>();
        }
    
        public int ID { get; set; }
        public string TITULO { get; set; }
        public Nullable<decimal> PRECO { get; set; }
        public bool ATIVO { get; set; }
        public bool SITUACAO { get; set; }
        public System.DateTime DATAINCALT { get; set; }
        public int USUARIO_ID { get; set; }
    
        public virtual ICollection<COTACAO_GRAO_HISTORICO> COTACAO_GRAO_HISTORICO { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
