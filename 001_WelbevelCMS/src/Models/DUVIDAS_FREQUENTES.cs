/*
 * Entity for a DUVIDAS_FREQUENTES row holding PERGUNTA and RESPOSTA texts, two bool flags and the
 * INC/ALT audit columns. DATAALT and USERALT are nullable, so code that reads them must handle
 * null.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class DUVIDAS_FREQUENTES
    {
        public int ID { get; set; }
        public string PERGUNTA { get; set; }
        public string RESPOSTA { get; set; }
        public bool ATIVO { get; set; }
        public bool SITUACAO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
    
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
