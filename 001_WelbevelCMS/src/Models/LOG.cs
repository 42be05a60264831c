/*
 * Entity for a LOG row recording DATA, ACAO, MENSAGEM, URL, MAQUINA and IP.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class LOG
    {
        public int ID { get; set; }
        public System.DateTime DATA { get; set; }
        public string ACAO { get; set; }
        public string MENSAGEM { get; set; }
        public string URL { get; set; }
        public string MAQUINA { get; set; }
        public string IP { get; set; }
        /// <summary>
        /// USUARIO_ID is nullable, so a LOG row can exist with no linked USUARIO.
        /// </summary>
        public Nullable<int> USUARIO_ID { get; set; }
    
        public virtual USUARIO USUARIO { get; set; }
    }
}
