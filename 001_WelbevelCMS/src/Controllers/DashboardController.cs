/*
 * Serves the dashboard page to authorized users, reading site settings from the CONFIG table and
 * putting them in ViewBag for the view. The constructor runs every lookup when the controller is
 * created, before any action. Index only returns the default view.
 */
using System;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Welbevel.CMS.Models;

namespace Welbevel.CMS.Controllers
{
    [AuthorizeUser(LoginPage = "~/home")]
    [AuditoriaAtribute]
    public class DashboardController : Controller
    {
        private BancoEntities db = new BancoEntities();

        public DashboardController()
        {
            // Only rows with SITUACAO true count here; a missing or inactive key leaves the value
            // null.
            ViewBag.Empresa = db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DescriptionPage = db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DomainSite = db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // When the "whatsapp" row is absent, the lookup yields null and string concatenation
            // turns it into "", so whatsapp becomes just "55" and no exception is thrown.
            string whatsapp = "55" + db.CONFIG.Where(o => o.CHAVE == "whatsapp" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // Strips each run of non-alphanumeric characters, e.g. "55" + "(11) 9999-0000" gives
            // "551199990000"; a match over 1.5 seconds throws RegexMatchTimeoutException.
            ViewBag.Whatsapp = Regex.Replace(whatsapp, "[^0-9a-zA-Z]+", "", RegexOptions.None, TimeSpan.FromSeconds(1.5));
            // Unlike the lookups above, these ignore SITUACAO, so an inactive row still supplies
            // its value.
            ViewBag.Telefone = db.CONFIG.Where(c => c.CHAVE == "telefone").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.Endereco = db.CONFIG.Where(c => c.CHAVE == "site-endereco").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.HorarioAtendimento = db.CONFIG.Where(c => c.CHAVE == "horario-atendimento").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();

            ViewBag.CorFundoMenu = db.CONFIG.Where(c => c.CHAVE == "corfundomenu").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorPrincipal = db.CONFIG.Where(c => c.CHAVE == "corprincipal").Select(o => o.VALOR).FirstOrDefault();
        }
        
        public ActionResult Index()
        {
            return View();
        }
    }
}
