using System;

namespace Welbevel.CMS.Models
{
    /// <summary>
    /// One site setting per CHAVE; the controllers read VALOR by key in their constructors.
    /// </summary>
    public class CONFIG
    {
        public int ID { get; set; }
        public string CHAVE { get; set; }
        public string VALOR { get; set; }
        public bool SITUACAO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
    }
}
