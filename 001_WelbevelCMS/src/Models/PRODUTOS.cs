/*
 * Entity for a PRODUTOS row with TITULO, SLUG, IMAGEM_PRINCIPAL and DESCRICAO, linked by the
 * required CATEGORIA_ID to one PRODUTOS_CATEGORIA.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class PRODUTOS
    {
        public int ID { get; set; }
        public string TITULO { get; set; }
        public string SLUG { get; set; }
        public string IMAGEM_PRINCIPAL { get; set; }
        public string DESCRICAO { get; set; }
        public bool SITUACAO { get; set; }
        public bool ATIVO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
        /// <summary>
        /// CATEGORIA_ID is a non-nullable int, so it always holds a value, 0 when left unset, and
        /// pairs with the PRODUTOS_CATEGORIA navigation below.
        /// </summary>
        public int CATEGORIA_ID { get; set; }

        public virtual PRODUTOS_CATEGORIA PRODUTOS_CATEGORIA { get; set; }
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
