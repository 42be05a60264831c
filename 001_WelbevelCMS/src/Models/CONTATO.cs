/*
 * Entity for a CONTATO row with name, email and message texts and no navigation properties.
 * DATAALT and USERALT are nullable, while DATAINC is required.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class CONTATO
    {
        public int ID { get; set; }
        public string NOME { get; set; }
        public string EMAIL { get; set; }
        public string MENSAGEM { get; set; }
        public System.DateTime DATAINC { get; set; }
        public bool RESPONDIDO { get; set; }
        public bool SITUACAO { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public Nullable<int> USERALT { get; set; }
    }
}
