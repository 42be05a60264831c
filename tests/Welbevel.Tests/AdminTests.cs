/*
 * Drives the admin screens over HTTP through Site and checks each result in the page that lists or
 * edits the record and, where it can, in the database. Each database read uses a new
 * BancoEntities, so it sees the rows the web app committed rather than entities cached by an
 * earlier query. Names, logins and titles carry a random suffix from Novo, so reruns against the
 * same database don't collide and Single finds exactly the record the test made. Upload checks
 * compare the number of files in the upload folder before and after a post.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Welbevel.CMS.Models;
using Xunit;

namespace Welbevel.Tests
{
    /// <summary>
    /// Users, settings, rooms with their sensitive times and sensors, through their screens.
    /// </summary>
    public class AdminTests
    {
        /// <summary>The folder the room and sensor screens save uploads to (linkContent).</summary>
        private static readonly string Uploads = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../001_WelbevelCMS/src/content/upload/servicos");

        /// <summary>
        /// A missing folder counts as 0 files, so a first upload that creates it still shows as
        /// antes + 1.
        /// </summary>
        private static int Arquivos()
        {
            return Directory.Exists(Uploads) ? Directory.GetFiles(Uploads).Length : 0;
        }

        /// <summary>
        /// Eight hex digits of a new GUID: "u" gives a 9-character login such as "u3f09c1ab".
        /// </summary>
        private static string Novo(string prefixo)
        {
            return prefixo + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void UsuarioCriadoEntraESenhaEmBrancoNaEdicaoMantemASenha()
        {
            var admin = Site.Admin();
            string login = Novo("u");
            admin.Post("/Usuario/Create", "/Usuario/Create", "txtNome", "Nome " + login, "txtEmail", login + "@mailer.example", "txtLogin", login, "txtSenha", "segredo", "txtPermissao", "2");
            Assert.Contains(login, admin.Pagina("/Usuario"));
            // The user list does not give the ID, so it is read from the table by the unique
            // login.
            int id = new BancoEntities().USUARIO.Where(o => o.LOGIN == login).Select(o => o.ID).Single();

            // HomeController.Index redirects to ~/dashboard only when a row matches the login, the
            // MD5 of the password, ATIVO and SITUACAO, so this also requires that Create stored
            // the password in that hashed form.
            Assert.Equal("/dashboard", new Site().Entrar(login, "segredo").Headers.Location.ToString());

            // Only the name and an empty password are posted; the second sign-in with "segredo"
            // below passes only if the blank field left the stored hash as it was.
            admin.Post("/Usuario/Edit/" + id, "/Usuario/Edit/" + id, "txtNome", "Outro nome", "txtSenha", "");
            Assert.Contains("Outro nome", admin.Pagina("/Usuario"));
            Assert.Equal("/dashboard", new Site().Entrar(login, "segredo").Headers.Location.ToString());
        }

        [Fact]
        public void UsuarioDesativadoSomeENaoEntraEReativadoVolta()
        {
            var usuario = Site.NovoUsuario(2);
            var admin = Site.Admin();
            admin.Post("/Usuario", "/Usuario/Desativar/" + usuario.ID);
            Assert.DoesNotContain(usuario.LOGIN, admin.Pagina("/Usuario"));
            // A refused sign-in is not a redirect: HomeController returns the form again with 200,
            // because its query requires ATIVO == true.
            Assert.Equal(HttpStatusCode.OK, new Site().Entrar(usuario.LOGIN, "senha").StatusCode);

            admin.Post("/Usuario", "/Usuario/Ativar/" + usuario.ID);
            Assert.Contains(usuario.LOGIN, admin.Pagina("/Usuario"));
            Assert.Equal("/dashboard", new Site().Entrar(usuario.LOGIN, "senha").Headers.Location.ToString());
        }

        [Fact]
        public void ConfiguracaoCriadaEditadaERemovida()
        {
            var admin = Site.Admin();
            string chave = Novo("chave-");
            admin.Post("/Settings/Create", "/Settings/Create", "CHAVE", chave, "VALOR", "primeiro");
            var config = new BancoEntities().CONFIG.Single(o => o.CHAVE == chave);

            admin.Post("/Settings/Edit/" + config.ID, "/Settings/Edit/" + config.ID, "VALOR", "segundo");
            var editada = new BancoEntities().CONFIG.Find(config.ID);
            Assert.Equal("segundo", editada.VALOR);
            // An equal DATAINC shows that the edit did not reset the creation date.
            Assert.Equal(config.DATAINC, editada.DATAINC);
            Assert.Contains("segundo", admin.Pagina("/Settings"));

            admin.Post("/Settings", "/Settings/Delete/" + config.ID);
            Assert.DoesNotContain(chave, admin.Pagina("/Settings"));
        }

        [Fact]
        public void SalaGanhaSlugDoTituloEEditadaERemovida()
        {
            var admin = Site.Admin();
            string numero = Novo("N");
            // A date the binder can't read: nothing is added and the form comes back with a warning.
            Assert.Equal(HttpStatusCode.OK, admin.Post("/Room/Create", "/Room/Create", "NUMERO", "1.001", "TITULO", "Sala de Reunião " + numero, "DATA_SENSIVEL_INI", "31/12/2021").StatusCode);
            Assert.Contains("Verifique todos os campos obrigatórios", admin.Html);
            // The same form without the date field is accepted.
            admin.Post("/Room/Create", "/Room/Create", "NUMERO", "1.001", "TITULO", "Sala de Reunião " + numero);
            string titulo = "Sala de Reunião " + numero;
            var sala = new BancoEntities().ROOM.Single(o => o.TITULO == titulo);
            // The expected slug follows GeralApp.RemoveCaracteresEspeciais with hyphens: accent
            // dropped, spaces to "-", lower case; for numero "N0f3a9c21", "Sala de Reunião
            // N0f3a9c21" gives "sala-de-reuniao-n0f3a9c21".
            Assert.Equal("sala-de-reuniao-" + numero.ToLower(), sala.SLUG);

            // Only TITULO is posted; the slug must follow the new title while SITUACAO stays true
            // and DATAINC stays unchanged.
            admin.Post("/Room/Edit/" + sala.ID, "/Room/Edit", "TITULO", "Sala Nova " + numero);
            var editada = new BancoEntities().ROOM.Find(sala.ID);
            Assert.Equal("sala-nova-" + numero.ToLower(), editada.SLUG);
            Assert.True(editada.SITUACAO);
            Assert.Equal(sala.DATAINC, editada.DATAINC);

            admin.Post("/Room", "/Room/Delete/" + sala.ID);
            Assert.DoesNotContain("Sala Nova " + numero, admin.Pagina("/Room"));
        }

        [Fact]
        public void HorarioSensivelIncluidoListadoERemovido()
        {
            var admin = Site.Admin();
            string numero = Novo("N"), sensor = Novo("Sensor ");
            admin.Post("/Room/Create", "/Room/Create", "NUMERO", "1.001", "TITULO", "Sala " + numero);
            admin.Post("/Sensor/Create", "/Sensor/Create", "TITULO", sensor, "VALOR", "co2");
            var db = new BancoEntities();
            string titulo = "Sala " + numero;
            int sala = db.ROOM.Single(o => o.TITULO == titulo).ID;
            int sensorId = db.SENSOR.Single(o => o.TITULO == sensor).ID;

            // SEMANA 4 is expected below as Wednesday, so days count from Sunday as 1; in .NET's
            // DayOfWeek, 4 would be Thursday.
            var resposta = admin.Post("/room/time/" + sala, "/Room/Time", "SENSOR_ID", sensorId.ToString(), "SEMANA", "4", "HORA_INI", "09:30", "HORA_FIM", "11:00");
            // The redirect goes back to the lower-case room/time/{id} route that RouteConfig maps.
            Assert.Equal("/room/time/" + sala, resposta.Headers.Location.ToString());
            string pagina = admin.Pagina("/room/time/" + sala);
            Assert.Contains("<td>" + sensor + "</td><td>Wednesday</td>", pagina);
            Assert.Contains("<td>09:30</td><td>11:00</td>", pagina);

            // Single holds because the room was created in this test and has just this one time.
            int horario = new BancoEntities().ROOM_TIME.Single(o => o.ROOM_ID == sala).ID;
            admin.Post("/room/time/" + sala, "/Room/TimeDelete/" + horario);
            Assert.DoesNotContain("Wednesday</td>", admin.Pagina("/room/time/" + sala));
        }

        [Fact]
        public void SensorSoGuardaArquivoDeImagem()
        {
            var admin = Site.Admin();
            int antes = Arquivos();

            admin.PostArquivo("/Sensor/Create", "/Sensor/Create", "notas.txt", Encoding.UTF8.GetBytes("texto"), "TITULO", Novo("Sensor "), "VALOR", "co2");
            // A .txt upload must leave the folder's file count unchanged.
            Assert.Equal(antes, Arquivos());

            string titulo = Novo("Sensor ");
            admin.PostArquivo("/Sensor/Create", "/Sensor/Create", "foto.png", new byte[] { 0x89, 0x50, 0x4E, 0x47 }, "TITULO", titulo, "VALOR", "co2");
            Assert.Equal(antes + 1, Arquivos());

            // The saved image is the sensor's own: its edit page shows it, and an edit without a
            // new file keeps it.
            var sensor = new BancoEntities().SENSOR.Single(o => o.TITULO == titulo);
            Assert.EndsWith(".png", sensor.IMAGEM_PRINCIPAL);
            // The closing quote makes the stored name everything after the folder path in the
            // attribute, not just a prefix of it.
            Assert.Contains("/content/upload/servicos/" + sensor.IMAGEM_PRINCIPAL + "\"", admin.Pagina("/Sensor/Edit/" + sensor.ID));
            admin.Post(null, "/Sensor/Edit", "DESCRICAO", "editado");
            // The edit posted no file, so the stored image name must stay as it was.
            Assert.Equal(sensor.IMAGEM_PRINCIPAL, new BancoEntities().SENSOR.Find(sensor.ID).IMAGEM_PRINCIPAL);
        }

        [Fact]
        public void SalaSoGuardaImagemEMostraNaEdicao()
        {
            var admin = Site.Admin();
            int antes = Arquivos();
            string texto = Novo("Sala "), imagem = Novo("Sala ");

            admin.PostArquivo("/Room/Create", "/Room/Create", "notas.txt", Encoding.UTF8.GetBytes("texto"), "NUMERO", "1.001", "TITULO", texto);
            Assert.Equal(antes, Arquivos());
            // The room is still created when its file is refused; only IMAGEM_PRINCIPAL stays
            // null.
            Assert.Null(new BancoEntities().ROOM.Single(o => o.TITULO == texto).IMAGEM_PRINCIPAL);

            admin.PostArquivo("/Room/Create", "/Room/Create", "planta.jpg", new byte[] { 0xFF, 0xD8, 0xFF }, "NUMERO", "1.001", "TITULO", imagem);
            Assert.Equal(antes + 1, Arquivos());
            var sala = new BancoEntities().ROOM.Single(o => o.TITULO == imagem);
            // The stored name is relative to the upload folder.
            Assert.True(File.Exists(Path.Combine(Uploads, sala.IMAGEM_PRINCIPAL)));
            Assert.Contains("/content/upload/servicos/" + sala.IMAGEM_PRINCIPAL + "\"", admin.Pagina("/Room/Edit/" + sala.ID));
        }
    }
}
