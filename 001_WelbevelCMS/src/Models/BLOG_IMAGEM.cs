/*
 * Entity for an IMAGEM string tied to one BLOG through the required BLOG_ID, with a single USUARIO
 * navigation and non-nullable DATAINC and USERINC.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class BLOG_IMAGEM
    {
        public int ID { get; set; }
        public bool SITUACAO { get; set; }
        public System.DateTime DATAINC { get; set; }
        public int USERINC { get; set; }
        public string IMAGEM { get; set; }
        public int BLOG_ID { get; set; }
    
        public virtual BLOG BLOG { get; set; }
        public virtual USUARIO USUARIO { get; set; }
    }
}
