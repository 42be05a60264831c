/*
 * Entity for a SEARCH_RESULT row linking a ROOM, a SENSOR and a USUARIO, by required ids, to an
 * interval from DATA_HORA_INI to DATA_HORA_FIM with a MOTIVO text.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class SEARCH_RESULT
    {
        public int ID { get; set; }
        public int ROOM_ID { get; set; }
        public int SENSOR_ID { get; set; }
        public System.DateTime DATA_HORA_INI { get; set; }
        public System.DateTime DATA_HORA_FIM { get; set; }
        public int USUARIO_ID { get; set; }
        public System.DateTime DATAINC { get; set; }
        public string MOTIVO { get; set; }
        /// <summary>
        /// LIBERA_ACESSO, USER_LIBERACAO and DATA_LIBERACAO are all nullable, so a row can be
        /// stored before any of them is filled.
        /// </summary>
        public Nullable<bool> LIBERA_ACESSO { get; set; }
        public Nullable<int> USER_LIBERACAO { get; set; }
        public Nullable<System.DateTime> DATA_LIBERACAO { get; set; }
    
        public virtual ROOM ROOM { get; set; }
        public virtual SENSOR SENSOR { get; set; }
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
