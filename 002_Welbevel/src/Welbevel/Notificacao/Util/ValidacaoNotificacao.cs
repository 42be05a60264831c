/*
 * Static checks used around sending: cutting a message to 140 characters, and testing whether a
 * string parses as a mail address.
 */
using System;
using System.Security.Cryptography;
using System.Net.Mail;

namespace Welbevel.Notificacao.Util
{
    public class ValidacaoNotificacao
    {
        public static string ValidaCaracteresTWW(string mensagem)
        {
            // A 200-character text becomes its first 140 characters, and a shorter text is
            // returned unchanged; null input throws.
            if (mensagem.Length >= 140)
            {
                return mensagem.Substring(0,140);
            }
            else
            {
                return mensagem;
            }
        }

        public static Boolean ValidaEmail(string email)
        { 
            // MailAddress parsing decides the result, so any exception, including on null or empty
            // input, yields false.
            try
            {
                MailAddress obj = new MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
