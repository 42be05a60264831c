/*
 * Entity for a GALERIA row with IMAGEM, TITULO and SLUG strings, linked by the required
 * CATEGORIA_ID to one GALERIA_CATEGORIA.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class GALERIA
    {
        public int ID { get; set; }
        public bool SITUACAO { get; set; }
        public string IMAGEM { get; set; }
        public string TITULO { get; set; }
        public string SLUG { get; set; }
        public bool ATIVO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
        public int USERINC { get; set; }
        public Nullable<int> USERALT { get; set; }
        public int CATEGORIA_ID { get; set; }
        /// <summary>
        /// SUBCATEGORIA_ID is nullable and has no navigation property in this class, so only the
        /// raw id is available here.
        /// </summary>
        public Nullable<int> SUBCATEGORIA_ID { get; set; }
    
        public virtual GALERIA_CATEGORIA GALERIA_CATEGORIA { get; set; }
        public virtual USUARIO USUARIO { get; set; }
        public virtual USUARIO USUARIO1 { get; set; }
    }
}
