/*
 * Entity for a POPUP row with TITULO and IMAGEM strings, two bool flags and a required
 * DATA_CADASTRO, without navigations.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class POPUP
    {
        public int ID { get; set; }
        public bool SITUACAO { get; set; }
        public bool ATIVO { get; set; }
        public string TITULO { get; set; }
        public System.DateTime DATA_CADASTRO { get; set; }
        public string IMAGEM { get; set; }
    }
}
