/*
 * Entity for one history row of a COTACAO_GRAO: a non-nullable PRECO and DATAINCALT, linked by
 * COTACAO_GRAO_ID.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class COTACAO_GRAO_HISTORICO
    {
        public int ID { get; set; }
        public decimal PRECO { get; set; }
        public System.DateTime DATAINCALT { get; set; }
        public int COTACAO_GRAO_ID { get; set; }
    
        public virtual COTACAO_GRAO COTACAO_GRAO { get; set; }
    }
}
