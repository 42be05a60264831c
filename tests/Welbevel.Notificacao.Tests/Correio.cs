using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Welbevel.Tests
{
    /// <summary>
    /// What the local SMTP server (aiosmtpd, started by welbevel.sh) received: it keeps each
    /// message in the Maildir /tmp/welbevel/correio.
    /// </summary>
    public static class Correio
    {
        public const string Remetente = "remetente@mailer.example";

        /// <summary>The raw message that names the address, waiting up to segundos for it.</summary>
        public static string Recebido(string endereco, int segundos)
        {
            for (int i = 0; i <= segundos * 2; i++)
            {
                var mensagem = Directory.GetFiles("/tmp/welbevel/correio/new").Select(File.ReadAllText).FirstOrDefault(m => m.Contains(endereco));
                if (mensagem != null)
                    return mensagem;
                Thread.Sleep(500);
            }
            return null;
        }

        public static string Endereco()
        {
            return "d" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@mailer.example";
        }
    }
}
