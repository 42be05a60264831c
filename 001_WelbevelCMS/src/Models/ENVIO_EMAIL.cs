/*
 * Entity for an ENVIO_EMAIL row holding sender, recipient, subject, message and ANEXO as strings,
 * with three bool flags and no navigation properties.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class ENVIO_EMAIL
    {
        public int ID { get; set; }
        public string REMETENTE { get; set; }
        public string DESTINATARIO { get; set; }
        public string NOME { get; set; }
        public string TELEFONE { get; set; }
        public string ASSUNTO { get; set; }
        public string MENSAGEM { get; set; }
        public string ANEXO { get; set; }
        public System.DateTime DATAINCALT { get; set; }
        /// <summary>
        /// DATA_ENVIO is nullable, unlike DATAINCALT, so code must handle rows where it has no
        /// value.
        /// </summary>
        public Nullable<System.DateTime> DATA_ENVIO { get; set; }
        public bool SITUACAO { get; set; }
        public bool ENVIADO { get; set; }
        public bool RESPONDIDO { get; set; }
    }
}
