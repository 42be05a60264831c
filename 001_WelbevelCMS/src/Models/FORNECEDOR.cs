/*
 * Entity for a FORNECEDOR row: NOME and IMAGEM strings, ATIVO and SITUACAO flags, required DATAINC
 * and USERINC, nullable DATAALT and USERALT, and two USUARIO navigations.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class FORNECEDOR
    {
        public int ID { get; set; }
        public string NOME { get; set; }
        public string IMAGEM { get; set; }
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
