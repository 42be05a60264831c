/*
 * An MVC controller that shows the log list to users allowed into the "modulolog" module. Each
 * request builds a new instance: the constructor copies site settings from CONFIG into ViewBag for
 * the layout, and Index then passes on any pending flash message and renders the rows returned by
 * PROC_LOG.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using Welbevel.CMS.Models;
using System.Transactions;
using System.Text.RegularExpressions;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;

namespace Welbevel.CMS.Controllers
{
    [AuthorizeUser(LoginPage = "~/home", Modulo = "modulolog")]
    [AuditoriaAtribute]
    public class LogController : Controller
    {

         /// <summary>
         /// One context per controller instance, used by both the constructor and Index.
         /// </summary>
         BancoEntities db = new BancoEntities();

        public LogController()
        {
            ViewBag.Empresa = db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DescriptionPage = db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DomainSite = db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // If the setting is missing, the null concatenates as empty, so this yields just "55".
            string whatsapp = "55" + db.CONFIG.Where(o => o.CHAVE == "whatsapp" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // Strips everything except letters and digits, e.g. "55" + "(11) 98765-4321" becomes
            // "5511987654321".
            ViewBag.Whatsapp = new Regex("[^0-9a-zA-Z]+", RegexOptions.None, TimeSpan.FromSeconds(1.5)).Replace(whatsapp, "");
            ViewBag.Telefone = db.CONFIG.Where(c => c.CHAVE == "telefone").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.Endereco = db.CONFIG.Where(c => c.CHAVE == "site-endereco").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.HorarioAtendimento = db.CONFIG.Where(c => c.CHAVE == "horario-atendimento").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorFundoMenu = db.CONFIG.Where(c => c.CHAVE == "corfundomenu").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorPrincipal = db.CONFIG.Where(c => c.CHAVE == "corprincipal").Select(o => o.VALOR).FirstOrDefault();
        }

        // GET: /Log/
        public ActionResult Index()
        {
            // If both keys are set, only SUCESSO is shown.
            if (TempData["SUCESSO"] != null)
                ViewData["SUCESSO"] = TempData["SUCESSO"];
            else if (TempData["ERRO"] != null)
                ViewData["ERRO"] = TempData["ERRO"];

            // ToList runs the procedure here, before the view renders.
            var logs = db.Database.SqlQuery<LOG>("CALL PROC_LOG()").ToList();

            return View(logs);
        }


    }

}
