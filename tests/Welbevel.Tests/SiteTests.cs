/*
 * Covers sign-in, redirects, module permission, the per-request audit trail and the activity log,
 * each through its own Site session against the running site. Site does not follow redirects on
 * its own, so the tests check the 302 status and the Location header directly. A plain user comes
 * from NovoUsuario with profile 2, and the administrator signs in as admin.
 */
using System;
using System.Linq;
using System.Net;
using Welbevel.CMS.Models;
using Xunit;

namespace Welbevel.Tests
{
    /// <summary>
    /// Sign-in, dashboard, module permission, audit trail and activity log, over HTTP.
    /// </summary>
    public class SiteTests
    {
        [Fact]
        public void AnonimoVaiParaOLogin()
        {
            // A session with no sign-in cookie is sent to the login page.
            var resposta = new Site().Get("/dashboard");
            Assert.Equal(HttpStatusCode.Found, resposta.StatusCode);
            Assert.Equal("/home", resposta.Headers.Location.ToString());
        }

        [Fact]
        public void CamposVaziosESenhaErradaFicamNoFormulario()
        {
            var site = new Site();
            // Validation errors show the form again with 200 instead of redirecting.
            Assert.Equal(HttpStatusCode.OK, site.Entrar("", "").StatusCode);
            Assert.Contains("The User name field is required.", site.Html);
            Assert.Contains("The Password field is required.", site.Html);

            Assert.Equal(HttpStatusCode.OK, site.Entrar("admin", "errada").StatusCode);
            Assert.Contains("Login ou senha inválidos", site.Html);
            // A failed sign-in sets no session, so the dashboard still redirects.
            Assert.Equal(HttpStatusCode.Found, site.Get("/dashboard").StatusCode);
        }

        [Fact]
        public void AdministradorChegaAoDashboardComONomeDaEmpresaESaiDepois()
        {
            var site = new Site();
            var resposta = site.Entrar("admin", "admin");
            // A valid sign-in answers with a redirect to the dashboard.
            Assert.Equal("/dashboard", resposta.Headers.Location.ToString());
            Assert.Contains("<h1>Welbevel</h1>", site.Pagina("/dashboard"));

            // Signing out ends the session, so the dashboard redirects to login again.
            site.Pagina("/Home/Sair");
            Assert.Equal("/home", site.Get("/dashboard").Headers.Location.ToString());
        }

        [Fact]
        public void PerfilComumNaoEntraNoLog()
        {
            var site = new Site();
            site.Entrar(Site.NovoUsuario(2).LOGIN, "senha");
            var resposta = site.Get("/Log");
            Assert.Equal(HttpStatusCode.Found, resposta.StatusCode);
            // A signed-in user without the log module goes back to the dashboard, not to login.
            Assert.Equal("/dashboard", resposta.Headers.Location.ToString());
        }

        [Fact]
        public void RequisicaoGravaAuditoriaComAUrl()
        {
            // The unique query string lets exactly this request's audit row be found.
            string url = "/home?auditoria=" + Guid.NewGuid().ToString("N");
            new Site().Get(url);
            var auditoria = new BancoEntities().AUDITORIA.Where(o => o.AREA_ACESSO == url).ToList();
            // One request writes one audit row.
            Assert.Single(auditoria);
            Assert.Equal("Anonymous", auditoria[0].USUARIO_ACESSO);
        }

        [Fact]
        public void AcaoQueGravaLogDentroDeTransacaoApareceNoLog()
        {
            var usuario = Site.NovoUsuario(2);
            var site = Site.Admin();
            // Posted over the users page so its antiforgery token goes along.
            site.Post("/Usuario", "/Usuario/Desativar/" + usuario.ID);
            // The log line names the acting user with id, the action and the target's id and name.
            Assert.Contains(string.Format("admin(1) DISABLED USER ({0} {1})", usuario.ID, usuario.NOME), site.Pagina("/Log"));
        }
    }
}
