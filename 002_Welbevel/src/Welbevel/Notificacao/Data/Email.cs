/*
 * Plain data holders for email. EmailRequest carries the message and its recipient,
 * EmailParamRequest carries the SMTP server, port, SSL flag and sender credentials, and
 * EmailResponse describes a result. Email.Enviar reads the first two.
 */
using System;
using Welbevel.Notificacao.Util;

namespace Welbevel.Notificacao.Data
{
    public class EmailRequest
    {
        public String NomeDestinatario { get; set; }
        /// <summary>
        /// Enviar sends only when this parses as a mail address; otherwise it returns false without
        /// sending.
        /// </summary>
        public String EmailDestinatario { get; set; }
        public String[] EmailDestinatarioCco { get; set; }
        public String Assunto { get; set; }
        public String Mensagem { get; set; }
        public DateTime DataAgendamento { get; set; }
        /// <summary>
        /// A file path on disk; Enviar attaches it only when it is neither null nor empty.
        /// </summary>
        public String Anexo { get; set; }
        public Int32 IdTemplate { get; set; }
    }

    public class EmailResponse
    {
        public Int32 Codigo { get; set; }
        public String NomePessoa { get; set; }
        public String EmailDestinatario { get; set; }
        public String[] DestinatarioCco { get; set; }
        public String EmailRemetente { get; set; }
        public String Assunto { get; set; }
        public String Mensagem { get; set; }
        public DateTime DataAgendamento { get; set; }
        public Boolean Ssl { get; set; }
        public Int32 IdPessoa { get; set; }
    }

    public class EmailParamRequest
    {
        public String Servidor { get; set; }
        public Int32 Porta { get; set; }
        public Boolean Ssl { get; set; }
        /// <summary>
        /// Combined with EmailRemetente into a "Name&lt;address&gt;" From header.
        /// </summary>
        public String NomeRemetente { get; set; }
        public String EmailRemetente { get; set; }
        /// <summary>
        /// Paired with EmailRemetente as the SMTP network credential.
        /// </summary>
        public String SenhaEmailRemetente { get; set; }

    }
}
