/*
 * Contract for sending email through three overloads. One takes request objects that carry the
 * SMTP settings. The other two take the sender, one or several recipients, the subject and the
 * body as strings.
 */
using System;

using Welbevel.Notificacao.Data;

namespace Welbevel.Notificacao.Contract
{
    public interface INotificacao
    {
        #region Email
        Boolean EnviaEmail(EmailRequest objEmailReq, EmailParamRequest objParamReq);
        bool EnviaEmail(string emailRemetente, string emailDestinatario, string assunto, string mensagem);
        bool EnviaEmail(string emailRemetente, string[] emailDestinatario, string assunto, string mensagem);

        #endregion
    }
}
