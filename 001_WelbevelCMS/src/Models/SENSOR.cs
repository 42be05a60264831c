/*
 * Entity for a SENSOR row with TITULO, VALOR, DESCRICAO, SLUG and image strings, owning the
 * MONITORAMENTO, ROOM_TIME and SEARCH_RESULT rows that reference it through SENSOR_ID.
 */
using System;
using System.Collections.Generic;

namespace Welbevel.CMS.Models
{
    public class SENSOR
    {
        /// <summary>
        /// Each of the three collections starts as an empty HashSet, so a new SENSOR exposes
        /// non-null collections until EF or a caller replaces them.
        /// </summary>
        public SENSOR()
        {
            this.MONITORAMENTO = new HashSet<MONITORAMENTO>();
            this.ROOM_TIME = new HashSet<ROOM_TIME>();
            this.SEARCH_RESULT = new HashSet<SEARCH_RESULT>();
        }
    
        public int ID { get; set; }
        public string TITULO { get; set; }
        /// <summary>
        /// VALOR is a string here, while MONITORAMENTO.VALOR is a decimal.
        /// </summary>
        public string VALOR { get; set; }
        public string DESCRICAO { get; set; }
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
        public virtual ICollection<SEARCH_RESULT> SEARCH_RESULT { get; set; }
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
