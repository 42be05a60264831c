/*
 * Implements INotificacao by passing each call to a new Email instance, so no state is kept
 * between calls. Each overload keeps Email's behavior: the request-object form returns false on an
 * invalid recipient or a failed send, while the array and attachment forms throw.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using Welbevel.Notificacao.Data;
using Welbevel.Notificacao.Service;
using Welbevel.Notificacao.Contract;

namespace Welbevel.Notificacao.Service
{
    /// <summary>
    /// Descrição resumida de NotificacaoService
    /// </summary>
    public class NotificacaoService : INotificacao
    {

        #region Email
        public Boolean EnviaEmail(EmailRequest objEmailReq, EmailParamRequest objParamReq)
        {
            Email obj = new Email();
            return obj.Enviar(objEmailReq, objParamReq);
        }

        public bool EnviaEmail(string emailRemetente, string emailDestinatario, string assunto, string mensagem)
        {
            Email emailService = new Email();
            return emailService.EnviaEmail(emailRemetente, emailDestinatario, assunto, mensagem);
        }

        public bool EnviaEmail(string emailRemetente, string[] emailDestinatario, string assunto, string mensagem)
        {
            Email emailService = new Email();
            return emailService.EnviaEmail(emailRemetente, emailDestinatario, assunto, mensagem);
        }

        /// <summary>
        /// Not part of INotificacao, so it can be reached only through the concrete class.
        /// </summary>
        public bool EnviaEmailAnexo(string emailRemetente, string emailDestinatario, string assunto, string mensagem, List<System.Web.HttpPostedFileBase> files)
        {
            Email emailService = new Email();
            return emailService.EnviaEmailAnexo(emailRemetente, emailDestinatario, assunto, mensagem, files);
        }
        #endregion

    }
}
