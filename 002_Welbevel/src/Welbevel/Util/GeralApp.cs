using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Welbevel.Util
{
    public class GeralApp
    {
        /// <summary>
        /// Tira acentos e caracteres especiais do texto. Com trocaEspacoPorHifen o resultado vira
        /// slug: minusculo e com os espacos trocados por "-" ("Sala de Reunião 1" da
        /// "sala-de-reuniao-1"); sem mantemEspacos os espacos que sobram sao retirados.
        /// </summary>
        public static string RemoveCaracteresEspeciais(string texto, bool mantemEspacos, bool trocaEspacoPorHifen)
        {
            if (string.IsNullOrEmpty(texto))
                return string.Empty;

            StringBuilder semAcento = new StringBuilder();
            foreach (char c in texto.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    semAcento.Append(c);
            }

            string resultado = Regex.Replace(semAcento.ToString(), @"[^0-9a-zA-Z\s-]", "").Trim();

            if (trocaEspacoPorHifen)
                resultado = Regex.Replace(resultado, @"[\s-]+", "-").ToLower();
            else if (!mantemEspacos)
                resultado = Regex.Replace(resultado, @"\s+", "");

            return resultado;
        }
    }
}
