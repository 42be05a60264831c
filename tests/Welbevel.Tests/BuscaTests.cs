/*
 * Drives the search, requests and my-requests screens over HTTP, for a room and sensor that are
 * sensitive on Mondays 10:00-12:00 and are created for each test. Buscar posts one screen's search
 * form and follows its redirects. Solicitar searches a period that covers the Monday window, files
 * an access request with a unique reason, and finds that request in the database by the reason.
 * The tests then allow or deny the request as administrator and check what the requester sees and
 * exports. The import test waits on the background job that fills MONITORAMENTO.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Welbevel.CMS.Models;
using Xunit;

namespace Welbevel.Tests
{
    /// <summary>
    /// Search with withheld periods, access requests, my requests, export and the import job, with
    /// readings from the sensor API stand-in (stubs/sensor-api).
    /// </summary>
    public class BuscaTests
    {
        private readonly ROOM sala;
        private readonly SENSOR sensor;

        public BuscaTests()
        {
            // xUnit builds a new instance for each test method, so each test gets its own room and
            // sensor.
            Site.NovaSalaSensivel(out sala, out sensor);
        }

        /// <summary>Posts the search form of the screen at caminho (Search, Requests or MyRequests).</summary>
        private string Buscar(Site site, string caminho, string dataIni, string horaIni, string dataFim, string horaFim)
        {
            // The given fields replace the values gathered from the form page; Seguir returns the
            // HTML after any redirect.
            return site.Seguir(site.Post(caminho, caminho, "ROOM", sala.ID.ToString(), "SENSOR", sensor.ID.ToString(), "DATA_INI", dataIni, "TIME_INI", horaIni, "DATA_FIM", dataFim, "TIME_FIM", horaFim));
        }

        /// <summary>Asks for the withheld period 2021-01-01 08:00 .. 2021-01-04 (Monday) 11:00 and returns its request.</summary>
        private SEARCH_RESULT Solicitar(Site site, string motivo)
        {
            // The period covers the Monday 10:00-11:00 slot, so the site withholds the readings
            // instead of listing them.
            Assert.Contains("its readings are restricted", Buscar(site, "/Search", "2021-01-01", "08:00", "2021-01-04", "11:00"));
            // A null form path posts over the page just read, so its hidden fields and antiforgery
            // token go along.
            site.Seguir(site.Post(null, "/Search/Requests", "MOTIVE", motivo));
            // The Guid in the reason lets Single find exactly this request.
            return new BancoEntities().SEARCH_RESULT.Single(o => o.MOTIVO == motivo);
        }

        [Fact]
        public void BuscaForaDoHorarioSensivelListaAsLeiturasDaJanelaEExporta()
        {
            var site = Site.Admin();
            // A Friday window, away from the Monday slot, so the readings are listed.
            string pagina = Buscar(site, "/Search", "2021-01-01", "10:00", "2021-01-01", "12:00");
            Assert.Contains("<td>2021-01-01 10:00:00</td><td>-3600.0</td><td>530.9</td>", pagina);
            Assert.Contains("<td>2021-01-01 12:00:00</td>", pagina);
            // 10:00 through 12:00 gives three readings, so both ends are inclusive.
            Assert.Contains("3 readings.", pagina);

            // No parameters: the export uses the search last run in this session.
            var exportacao = site.Get("/Search/Export");
            // The header value is read parsed when possible, else raw; the body is still HTML,
            // kept in Html.
            Assert.EndsWith(".xls", exportacao.Content.Headers.ContentDisposition?.FileName ?? exportacao.Headers.GetValues("content-disposition").First());
            Assert.Contains("530.9", site.Html);
            Assert.Contains(sala.TITULO, site.Html);
        }

        [Fact]
        public void ExportSemLeiturasMostraAPagina()
        {
            // A fresh session has run no search, so there is nothing to export.
            Assert.Contains("There are no readings to export", Site.Admin().Pagina("/Search/Export"));
        }

        [Fact]
        public void PeriodoSensivelEmDiaPosteriorERetidoESolicitacaoLiberadaMostraAsLeituras()
        {
            var usuario = Site.NovoUsuario(2);
            var requerente = new Site();
            requerente.Entrar(usuario.LOGIN, "senha");
            string motivo = "Auditoria " + Guid.NewGuid();
            var solicitacao = Solicitar(requerente, motivo);
            Assert.Equal(usuario.ID, solicitacao.USUARIO_ID);
            // A null LIBERA_ACESSO means the request is still pending.
            Assert.Null(solicitacao.LIBERA_ACESSO);

            var admin = Site.Admin();
            Assert.Contains(motivo, admin.Pagina("/Requests"));
            // Allow is posted over the Requests page so the form's token goes with it.
            admin.Post("/Requests", "/Requests/Allow/" + solicitacao.ID);

            string minhas = requerente.Pagina("/MyRequests");
            Assert.Contains("<td>" + motivo + "</td><td>Allowed</td>", minhas);
            // An earlier search on this screen must not be what is exported after viewing.
            Assert.Contains("2 readings.", Buscar(requerente, "/MyRequests", "2021-01-02", "10:00", "2021-01-02", "11:00"));
            // Once allowed, the request's page lists the whole withheld period.
            string leituras = requerente.Pagina("/MyRequests/View/" + solicitacao.ID);
            Assert.Contains("Room: " + sala.TITULO, leituras);
            Assert.Contains("40 readings.", leituras);
            // Another user's search on this screen in between is not what this user exports.
            var outro = new Site();
            // A second plain user with a separate session and cookies.
            outro.Entrar(Site.NovoUsuario(2).LOGIN, "senha");
            Solicitar(outro, "Outro " + Guid.NewGuid());
            Assert.Contains("2 readings.", Buscar(outro, "/MyRequests", "2021-01-02", "10:00", "2021-01-02", "11:00"));
            requerente.Get("/MyRequests/Export");
            // One header row plus the 40 viewed readings: neither 2-reading search afterwards
            // changed what this user exports.
            Assert.Equal(1 + 40, Regex.Matches(requerente.Html, "<tr>").Count);

            // The POST search on Requests passes the period's weekday: Friday, not sensitive.
            string busca = Buscar(admin, "/Requests", "2021-01-01", "08:00", "2021-01-04", "11:00");
            // The same period that was withheld for the requester is listed in full here.
            Assert.Contains("40 readings.", busca);
        }

        [Fact]
        public void SolicitacaoNegadaMostraNegadaEBuscaSensivelEmMinhasSolicitacoesAvisa()
        {
            var usuario = Site.NovoUsuario(2);
            var requerente = new Site();
            requerente.Entrar(usuario.LOGIN, "senha");
            string motivo = "Negar " + Guid.NewGuid();
            var solicitacao = Solicitar(requerente, motivo);

            Site.Admin().Post("/Requests", "/Requests/Deny/" + solicitacao.ID);
            Assert.Contains("<td>" + motivo + "</td><td>Denied</td>", requerente.Pagina("/MyRequests"));

            // A window inside the Monday slot on My Requests gives a warning instead of readings.
            string aviso = Buscar(requerente, "/MyRequests", "2021-01-04", "10:30", "2021-01-04", "11:00");
            Assert.Contains("holds sensitive data", aviso);
            // Two rows for this user: the denied request and one more added by the warned search.
            Assert.Equal(2, new BancoEntities().SEARCH_RESULT.Where(o => o.USUARIO_ID == usuario.ID).ToList().Count);
        }

        [Fact]
        public void ImportacaoTrazAsLeiturasNovasUmaVezEPassaPorMetricaDesconhecida()
        {
            // The API answers 404 for this metric, for every room: those pairs fail, the rest go on.
            var db = new BancoEntities();
            // Active, so the import job includes it alongside the co2 sensor.
            var desconhecido = new SENSOR { TITULO = "Umidade " + sala.TITULO, VALOR = "umidade", SITUACAO = true, ATIVO = true, DATAINC = DateTime.Now, USERINC = 1 };
            db.SENSOR.Add(desconhecido);
            db.SaveChanges();
            try
            {
                // A new context on each call stops tracked results from hiding rows the job has
                // just written.
                Func<DateTime, int> leituras = hora => new BancoEntities().MONITORAMENTO.Where(o => o.ROOM_ID == sala.ID && o.SENSOR_ID == sensor.ID && o.DATA_HORA == hora).ToList().Count;
                // Polls once a second, up to 150 tries, until the first reading arrives.
                for (int i = 0; i < 150 && leituras(new DateTime(2021, 1, 2, 10, 0, 0)) == 0; i++)
                    Thread.Sleep(1000);
                // Exactly one row, although the import for the humidity sensor fails.
                Assert.Equal(1, leituras(new DateTime(2021, 1, 2, 10, 0, 0)));

                // The job runs every 30 seconds: the next run adds nothing already stored.
                Thread.Sleep(31000);
                // An earlier reading is still stored once after another run of the job.
                Assert.Equal(1, leituras(new DateTime(2021, 1, 1, 10, 0, 0)));
            }
            finally
            {
                // Deactivated in finally so later imports skip it even when an assertion fails.
                desconhecido.ATIVO = false;
                db.SaveChanges();
            }
        }
    }
}
