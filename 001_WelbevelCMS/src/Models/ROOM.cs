/*
 * Entity for a ROOM row with NUMERO, ZONA, TITULO, DESCRICAO, SLUG and image strings. It owns
 * three child collections, MONITORAMENTO, ROOM_TIME and SEARCH_RESULT, whose rows point back
 * through ROOM_ID.
 */
using System;
using System.Collections.Generic;

namespace Welbevel.CMS.Models
{
    public class ROOM
    {
        /// <summary>
        /// All three collections start as empty HashSets, so a new ROOM can take children before it
        /// is saved, without null checks.
        /// </summary>
        public ROOM()
        {
            this.MONITORAMENTO = new HashSet<MONITORAMENTO>();
            this.ROOM_TIME = new HashSet<ROOM_TIME>();
            this.SEARCH_RESULT = new HashSet<SEARCH_RESULT>();
        }
    
        public int ID { get; set; }
        public string NUMERO { get; set; }
        public string ZONA { get; set; }
        public string TITULO { get; set; }
        public string DESCRICAO { get; set; }
        /// <summary>
        /// DATA_SENSIVEL_INI and DATA_SENSIVEL_FIM are both nullable and are set independently, so
        /// either end of the range may be missing.
        /// </summary>
        public Nullable<System.DateTime> DATA_SENSIVEL_INI { get; set; }
        public Nullable<System.DateTime> DATA_SENSIVEL_FIM { get; set; }
        public string SLUG { get; set; }
        public string IMAGEM_PRINCIPAL { get; set; }
        public bool SITUACAO { get; set; }
        public bool ATIVO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
    
        public virtual ICollection<MONITORAMENTO> MONITORAMENTO { get; set; }
        public virtual ICollection<ROOM_TIME> ROOM_TIME { get; set; }
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
        public virtual ICollection<SEARCH_RESULT> SEARCH_RESULT { get; set; }
    }
}
