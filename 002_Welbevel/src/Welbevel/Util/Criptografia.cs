using System.Security.Cryptography;
using System.Text;

namespace Welbevel.Util
{
    public class Criptografia
    {
        /// <summary>
        /// Hash MD5 do texto (UTF-8) em 32 digitos hexadecimais minusculos; e o que USUARIO.SENHA
        /// guarda.
        /// </summary>
        public static string CriptografarMD5(string texto)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder hash = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(texto ?? string.Empty)))
                    hash.Append(b.ToString("x2"));
                return hash.ToString();
            }
        }
    }
}
