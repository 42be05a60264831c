/*
 * Sends HTML email over SMTP in four ways. Enviar builds its client from the supplied server,
 * port, SSL and credentials. The other methods use a parameterless SmtpClient, so they rely on the
 * SMTP settings in the application configuration. Failure handling differs: Enviar and the
 * single-recipient EnviaEmail return false, while the array and attachment variants throw. Each
 * method disposes its message and client after the send attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Mail;
using System.Web;
using System.IO;
using System.Net.Mime;
using System.Security.Cryptography;
using System.Data.OleDb;
using Welbevel.Notificacao.Util;
using System.Data.SqlClient;
using Welbevel.Notificacao.Contract;
using Welbevel.Notificacao.Data;

namespace Welbevel.Notificacao.Service
{
    public class Email
    {
        /// <summary>
        /// Validates the recipient before sending and swallows any send error, so a false result
        /// covers both an invalid address and a failed delivery.
        /// </summary>
        public Boolean Enviar(EmailRequest objEmailReq, EmailParamRequest objParamReq)
        {
            if (objEmailReq == null || objParamReq == null)
            {
                throw new Exception("Objeto é nulo ou vazio.");
            }

            MailMessage mailMessage = new MailMessage();

            #region Envio das Areas de Email
            mailMessage.From = new MailAddress(objParamReq.NomeRemetente + "<" + objParamReq.EmailRemetente + ">");
            mailMessage.Priority = MailPriority.Normal;
            mailMessage.IsBodyHtml = true;
            mailMessage.Subject = objEmailReq.Assunto;
            mailMessage.Body = objEmailReq.Mensagem;
            mailMessage.SubjectEncoding = System.Text.Encoding.UTF8;
            mailMessage.BodyEncoding = System.Text.Encoding.UTF8;

            if (objEmailReq.Anexo != null && objEmailReq.Anexo != "")
            {
                // The file is opened here, before the try block, so a missing path throws to the
                // caller instead of returning false.
                Attachment anexo = new Attachment(objEmailReq.Anexo, "application/octet-stream");
                mailMessage.Attachments.Add(anexo);
            }
            #endregion

            SmtpClient smtp = new SmtpClient();
            smtp.UseDefaultCredentials = false;

            smtp.Credentials = new System.Net.NetworkCredential(objParamReq.EmailRemetente, objParamReq.SenhaEmailRemetente);
            smtp.Host = objParamReq.Servidor;
            smtp.Port = objParamReq.Porta;

            smtp.DeliveryMethod = SmtpDeliveryMethod.Network;
            // 30000 ms, that is 30 seconds for a synchronous Send.
            smtp.Timeout = 30000;
            smtp.EnableSsl = objParamReq.Ssl;

            Boolean _enviado = false;

            if (ValidacaoNotificacao.ValidaEmail(objEmailReq.EmailDestinatario))
            {
                 try
                 {
                     mailMessage.To.Add(objEmailReq.EmailDestinatario);
                     // Send runs only after To.Add succeeds, so _enviado becomes true only once
                     // the server has accepted the message.
                     smtp.Send(mailMessage);
                     _enviado = true;
                 }
                 catch
                 {
                     _enviado = false;
                 }
                 finally
                 {
                     mailMessage.Dispose();
                     smtp.Dispose();
                 }
            }

            return _enviado;
        }

        /// <summary>
        /// Uses the SMTP host configured for the application. MailAddress parsing happens outside
        /// the try block, so a malformed address throws, while a send failure returns false.
        /// </summary>
        public bool EnviaEmail(string emailRemetente, string emailDestinatario, string assunto, string mensagem)
        {
            SmtpClient smtpClient = new SmtpClient();
            MailAddress from = new MailAddress(emailRemetente);
            MailAddress to = new MailAddress(emailDestinatario);
            MailMessage email = new MailMessage(from, to); 

            email.IsBodyHtml = true;
            email.Subject = assunto;
            email.Body = mensagem;
            try
            {
                smtpClient.Send(email);
                return true;
            }
            catch (Exception )
            {
                return false;
            }
            finally
            {
                email.Dispose();
                smtpClient.Dispose();
            }
        }

        /// <summary>
        /// Each address is trimmed and lowercased; a null element throws while the list is built.
        /// With an empty array, Send throws because the message has no recipients.
        /// </summary>
        public bool EnviaEmail(string emailRemetente, string[] emailDestinatarios, string assunto, string mensagem)
        {
            if (emailDestinatarios	== null)
                throw new Exception("Classe Envia Email: Não possui e-mail cadastrado.");

            SmtpClient clientMail   = new SmtpClient();
            MailAddress remetente   = new MailAddress(emailRemetente);
            MailMessage msgEmail    = new MailMessage();

            msgEmail.From           = remetente;
            msgEmail.Sender         = remetente;

            foreach(string destinatario in emailDestinatarios)
                msgEmail.To.Add(destinatario.Trim().ToLower());

            msgEmail.IsBodyHtml     = true;
            msgEmail.Subject        = assunto;
            msgEmail.Body           = mensagem;

            try
            {
                clientMail.Send(msgEmail);
            }
            catch (Exception ex)
            {
                // Callers see only a plain Exception carrying the original message.
                throw new Exception(ex.Message);
            }
            finally
            {
                msgEmail.Dispose();
                clientMail.Dispose();
            }
            // Reached only if Send did not throw, so the method never returns false.
            return true;
        }

        /// <summary>
        /// Sends to one trimmed, lowercased recipient. Each posted file is streamed in as an
        /// attachment whose MIME type comes from its file name. A null files list throws in the
        /// loop.
        /// </summary>
        public bool EnviaEmailAnexo(string emailRemetente, string emailDestinatarios, string assunto, string mensagem, List<HttpPostedFileBase> files)
        {
            if (emailDestinatarios == null)
                throw new Exception("Classe Envia Email: Não possui e-mail cadastrado.");

            SmtpClient clientMail = new SmtpClient();
            MailAddress remetente = new MailAddress(emailRemetente);
            MailMessage msgEmail = new MailMessage();

            msgEmail.From = remetente;
            msgEmail.Sender = remetente;

            msgEmail.To.Add(emailDestinatarios.Trim().ToLower());

            msgEmail.IsBodyHtml = true;
            msgEmail.Subject = assunto;
            msgEmail.Body = mensagem;

            foreach (HttpPostedFileBase attachment in files)
            {
                ContentType ct = new ContentType(MimeMapping.GetMimeMapping(attachment.FileName));
                Attachment attachmentFile = new Attachment(attachment.InputStream, ct);
                attachmentFile.Name = attachment.FileName;
                ContentDisposition disposition = attachmentFile.ContentDisposition;
                // The timestamps are read from a file on the local disk at the file name resolved
                // against the process's current directory, not from the upload itself.
                disposition.CreationDate = System.IO.File.GetCreationTime(Path.GetFullPath(attachment.FileName));
                disposition.ModificationDate = System.IO.File.GetLastWriteTime(Path.GetFullPath(attachment.FileName));
                disposition.ReadDate = System.IO.File.GetLastAccessTime(Path.GetFullPath(attachment.FileName));
                msgEmail.Attachments.Add(attachmentFile);
            }

            try
            {
                clientMail.Send(msgEmail);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                msgEmail.Dispose();
                clientMail.Dispose();
            }
            return true;
        }
    }
}
