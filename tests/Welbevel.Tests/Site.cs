using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Welbevel.CMS.Models;
using Welbevel.Util;

// One test at a time: they share the site and its database, and under Mono two threads loading
// the MySql.Data provider at once can fail ("Failed to find or load the registered .Net Framework
// Data Provider").
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welbevel.Tests
{
    /// <summary>
    /// A browser session (cookies, antiforgery tokens, no automatic redirects) on the site that
    /// welbevel.sh starts.
    /// </summary>
    public class Site
    {
        public const string Endereco = "http://127.0.0.1:8080";
        private readonly HttpClient client;
        public string Html { get; private set; }

        public Site()
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Endereco) };
        }

        public HttpResponseMessage Get(string caminho)
        {
            return Ler(client.GetAsync(caminho).Result);
        }

        /// <summary>
        /// Posts the fields (name, value, name, value ...) over the form at caminhoForm, or over
        /// the page last read when caminhoForm is null.
        /// </summary>
        public HttpResponseMessage Post(string caminhoForm, string caminhoPost, params string[] campos)
        {
            return PostArquivo(caminhoForm, caminhoPost, null, null, campos);
        }

        /// <summary>As Post, with one file (when arquivo is not null) in the field arquivo.</summary>
        public HttpResponseMessage PostArquivo(string caminhoForm, string caminhoPost, string nomeArquivo, byte[] arquivo, params string[] campos)
        {
            var conteudo = new MultipartFormDataContent();
            foreach (var campo in Campos(caminhoForm, campos))
                conteudo.Add(new StringContent(campo.Value), campo.Key);
            if (arquivo != null)
                conteudo.Add(new ByteArrayContent(arquivo), "arquivo", nomeArquivo);
            return Ler(client.PostAsync(caminhoPost, conteudo).Result);
        }

        /// <summary>Follows redirects and returns the final page's HTML.</summary>
        public string Seguir(HttpResponseMessage resposta)
        {
            while (resposta.StatusCode == HttpStatusCode.Found)
                resposta = Get(resposta.Headers.Location.ToString());
            return Html;
        }

        public string Pagina(string caminho)
        {
            return Seguir(Get(caminho));
        }

        public HttpResponseMessage Entrar(string login, string senha)
        {
            return Post("/home", "/home", "Login", login, "Senha", senha, "Lembrar", "false");
        }

        public static Site Admin()
        {
            var site = new Site();
            site.Entrar("admin", "admin");
            return site;
        }

        /// <summary>A new active user of the given profile (1 administrator, 2 plain), password "senha".</summary>
        public static USUARIO NovoUsuario(int permissao)
        {
            var db = new BancoEntities();
            string login = "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var usuario = new USUARIO { NOME = "Nome " + login, LOGIN = login, EMAIL = login + "@mailer.example", SENHA = Criptografia.CriptografarMD5("senha"), ATIVO = true, SITUACAO = true, DATAINC = DateTime.Now, PERMISSAO_ID = permissao };
            db.USUARIO.Add(usuario);
            db.SaveChanges();
            return usuario;
        }

        /// <summary>
        /// A new room the sensor API stand-in knows (2.048-A) and a new co2 sensor, sensitive in
        /// January 2021 on Mondays (2, as SearchController numbers the weekdays) 10:00-12:00.
        /// </summary>
        public static void NovaSalaSensivel(out ROOM sala, out SENSOR sensor)
        {
            var db = new BancoEntities();
            string nome = Guid.NewGuid().ToString("N").Substring(0, 8);
            sala = new ROOM { NUMERO = "2.048", ZONA = "A", TITULO = "Sala " + nome, SITUACAO = true, ATIVO = true, DATAINC = DateTime.Now, USERINC = 1, DATA_SENSIVEL_INI = new DateTime(2021, 1, 1), DATA_SENSIVEL_FIM = new DateTime(2021, 1, 31) };
            sensor = new SENSOR { TITULO = "CO2 " + nome, VALOR = "co2", SITUACAO = true, ATIVO = true, DATAINC = DateTime.Now, USERINC = 1 };
            db.ROOM.Add(sala);
            db.SENSOR.Add(sensor);
            db.SaveChanges();
            db.ROOM_TIME.Add(new ROOM_TIME { ROOM_ID = sala.ID, SENSOR_ID = sensor.ID, SEMANA = 2, HORA_INI = new TimeSpan(10, 0, 0), HORA_FIM = new TimeSpan(12, 0, 0), SITUACAO = true, DATAINC = DateTime.Now, USERINC = 1 });
            db.SaveChanges();
        }

        /// <summary>
        /// What a browser sends from the page at caminhoForm: every input (hidden ones and the
        /// antiforgery token too), textarea and selected option, then the fields given.
        /// </summary>
        private Dictionary<string, string> Campos(string caminhoForm, string[] campos)
        {
            var valores = new Dictionary<string, string>();
            string html = caminhoForm == null ? Html : Pagina(caminhoForm);
            foreach (Match input in Regex.Matches(html, "<input[^>]*>"))
            {
                string nome = Atributo(input.Value, "name"), tipo = Atributo(input.Value, "type");
                if (nome != null && tipo != "file" && tipo != "checkbox" && !valores.ContainsKey(nome))
                    valores[nome] = Atributo(input.Value, "value") ?? "";
            }
            foreach (Match area in Regex.Matches(html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>([^<]*)</textarea>"))
                valores[area.Groups[1].Value] = area.Groups[2].Value.TrimStart('\r', '\n');
            foreach (Match select in Regex.Matches(html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var opcao = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                valores[select.Groups[1].Value] = opcao.Success ? opcao.Groups[1].Value : Regex.Match(select.Groups[2].Value, "value=\"([^\"]*)\"").Groups[1].Value;
            }
            for (int i = 0; i < campos.Length; i += 2)
                valores[campos[i]] = campos[i + 1];
            return valores;
        }

        private static string Atributo(string tag, string nome)
        {
            var atributo = Regex.Match(tag, " " + nome + "=\"([^\"]*)\"");
            return atributo.Success ? atributo.Groups[1].Value : null;
        }

        private HttpResponseMessage Ler(HttpResponseMessage resposta)
        {
            Html = WebUtility.HtmlDecode(resposta.Content.ReadAsStringAsync().Result);
            return resposta;
        }
    }
}
