/*
 * Round-trips a string through ASCII, so every non-ASCII character comes back as '?'.
 */
using System.Text;
using System.Data;

namespace Welbevel.Notificacao.Util
{
    public class GeralNotificacao
    {
        public static string ConverterStringParaAscii(string valor)
        {
            return System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(valor));
        }
    }
}
