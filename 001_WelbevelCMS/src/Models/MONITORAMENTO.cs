/*
 * Entity for one MONITORAMENTO reading, tied to a ROOM and a SENSOR by required ids, with a
 * DATA_HORA timestamp and decimal DURATION and VALOR.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class MONITORAMENTO
    {
        public int ID { get; set; }
        public int ROOM_ID { get; set; }
        public int SENSOR_ID { get; set; }
        public System.DateTime DATA_HORA { get; set; }
        public decimal DURATION { get; set; }
        public decimal VALOR { get; set; }
    
        public virtual ROOM ROOM { get; set; }
        public virtual SENSOR SENSOR { get; set; }
    }
}
