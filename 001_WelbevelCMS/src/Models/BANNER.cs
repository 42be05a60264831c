/*
 * Entity for one BANNER row, holding image, button and title texts and an ORDEM integer, tied by
 * the required PAGINA_ID to one PAGINA.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class BANNER
    {
        public int ID { get; set; }
        public string IMAGEM { get; set; }
        public string NOME_BOTAO { get; set; }
        public string LINK_BOTAO { get; set; }
        public string TITULO_PRINCIPAL { get; set; }
        public string TITULO_1 { get; set; }
        public string TITULO_2 { get; set; }
        public int ORDEM { get; set; }
        public Nullable<int> LADO { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public bool ATIVO { get; set; }
        public bool SITUACAO { get; set; }
        public int PAGINA_ID { get; set; }
    
        /// <summary>
        /// USUARIO and USUARIO1 are two separate navigations to the USUARIO type. The names alone
        /// do not tell which of USERINC or USERALT each one follows, so confirm the mapping before
        /// relying on either.
        /// </summary>
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
        public virtual PAGINA PAGINA { get; set; }
    }
}
