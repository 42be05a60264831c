/*
 * Each test sends mail through the notification library to the local SMTP server and then reads
 * the raw message back with Correio.Recebido, which polls the Maildir for a file that contains the
 * given string. Every recipient except the malformed one comes from Endereco, a new random address
 * per call, so a message left by another test or an earlier run cannot satisfy a search. Headers
 * are matched as literal text and attachment bodies in their base64 form, since that is how the
 * raw message carries them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using Welbevel.Notificacao.Data;
using Welbevel.Notificacao.Service;
using Xunit;
using static Welbevel.Tests.Correio;

namespace Welbevel.Tests
{
    /// <summary>
    /// The notification library's calls against the local SMTP server that welbevel.sh starts.
    /// </summary>
    public class EmailTests
    {
        /// <summary>
        /// Used to find attachment bodies in the raw message: "conteudo do anexo" is 17 bytes and
        /// encodes to 24 characters, well under MIME's 76-character line limit, so the encoded text
        /// appears unbroken and Contains can find it.
        /// </summary>
        private static string Base64(string texto)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(texto));
        }

        /// <summary>
        /// Only FileName and InputStream are overridden; the other HttpPostedFileBase members throw
        /// NotImplementedException, so the code under test must read nothing else, and the
        /// application/pdf type checked later is not supplied by this object.
        /// </summary>
        private class ArquivoPostado : HttpPostedFileBase
        {
            private readonly string nome;
            private readonly Stream conteudo;

            public ArquivoPostado(string nome, string conteudo)
            {
                this.nome = nome;
                // The stream is built once and never rewound, so a second read of InputStream
                // starts at its end and gets no bytes.
                this.conteudo = new MemoryStream(Encoding.UTF8.GetBytes(conteudo));
            }

            public override string FileName { get { return nome; } }
            public override Stream InputStream { get { return conteudo; } }
        }

        [Fact]
        public void EnviarComParametrosEArquivoAnexo()
        {
            // GetTempFileName creates the file under a random name; only its file-name part is
            // expected in the attachment header.
            string destino = Endereco(), anexo = Path.GetTempFileName();
            File.WriteAllText(anexo, "conteudo do anexo");
            var pedido = new EmailRequest { EmailDestinatario = destino, Assunto = "Assunto com parametros", Mensagem = "<p>Corpo</p>", Anexo = anexo };
            var parametros = new EmailParamRequest { Servidor = "127.0.0.1", Porta = 2525, Ssl = false, NomeRemetente = "Welbevel", EmailRemetente = Remetente, SenhaEmailRemetente = "senha" };

            Assert.True(new NotificacaoService().EnviaEmail(pedido, parametros));
            string mensagem = Recebido(destino, 5);
            Assert.Contains("From: \"Welbevel\" <" + Remetente + ">", mensagem);
            Assert.Contains("Subject: Assunto com parametros", mensagem);
            Assert.Contains("filename=" + Path.GetFileName(anexo), mensagem);
            Assert.Contains(Base64("conteudo do anexo"), mensagem);
        }

        [Fact]
        public void EnviarRecusaDestinatarioMalFormadoSemEnviar()
        {
            // The address has no @, which ValidaEmail rejects (see NotificacaoTests); the random
            // tail keeps the later search from matching anything else.
            string malformado = "malformado-" + Guid.NewGuid().ToString("N");
            var pedido = new EmailRequest { EmailDestinatario = malformado, Assunto = "Nada", Mensagem = "Nada" };
            var parametros = new EmailParamRequest { Servidor = "127.0.0.1", Porta = 2525, NomeRemetente = "Welbevel", EmailRemetente = Remetente, SenhaEmailRemetente = "" };

            Assert.False(new Email().Enviar(pedido, parametros));
            // With 1 second, Recebido looks three times (i = 0, 1, 2) with 500 ms pauses, about
            // 1.5 s in all; null means no message named the address.
            Assert.Null(Recebido(malformado, 1));
        }

        [Fact]
        public void EnviaEmailParaUmEParaVariosEnderecos()
        {
            var servico = new NotificacaoService();
            string um = Endereco(), dois = Endereco(), tres = Endereco();

            Assert.True(servico.EnviaEmail(Remetente, um, "Para um", "Mensagem"));
            Assert.Contains("Subject: Para um", Recebido(um, 5));

            // The second address has a leading space and is upper-cased; Assert.Contains is
            // case-sensitive, so the check below passes only if its lower-case form reaches the
            // same message as dois.
            Assert.True(servico.EnviaEmail(Remetente, new[] { dois, " " + tres.ToUpper() }, "Para varios", "Mensagem"));
            string mensagem = Recebido(dois, 5);
            Assert.Contains("Subject: Para varios", mensagem);
            Assert.Contains(tres, mensagem);
        }

        [Fact]
        public void EnviaEmailAnexoComArquivosPostados()
        {
            string destino = Endereco();
            var arquivos = new List<HttpPostedFileBase> { new ArquivoPostado("relatorio.pdf", "linha do relatorio") };

            Assert.True(new NotificacaoService().EnviaEmailAnexo(Remetente, destino, "Com anexo", "Mensagem", arquivos));
            string mensagem = Recebido(destino, 5);
            Assert.Contains("Subject: Com anexo", mensagem);
            // Matched in this exact lower-case spelling, header name included.
            Assert.Contains("content-type: application/pdf; name=relatorio.pdf", mensagem);
            Assert.Contains(Base64("linha do relatorio"), mensagem);
        }
    }
}
