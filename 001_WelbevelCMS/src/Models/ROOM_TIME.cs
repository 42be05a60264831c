/*
 * Entity for a ROOM_TIME row tying a ROOM and a SENSOR, by required ids, to an integer SEMANA and
 * a span from HORA_INI to HORA_FIM.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class ROOM_TIME
    {
        public int ID { get; set; }
        public int ROOM_ID { get; set; }
        public int SENSOR_ID { get; set; }
        public int SEMANA { get; set; }
        /// <summary>
        /// HORA_INI and HORA_FIM are TimeSpan values with no date part, unlike the DateTime audit
        /// columns.
        /// </summary>
        public System.TimeSpan HORA_INI { get; set; }
        public System.TimeSpan HORA_FIM { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public bool SITUACAO { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
    
        public virtual ROOM ROOM { get; set; }
        public virtual SENSOR SENSOR { get; set; }
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
