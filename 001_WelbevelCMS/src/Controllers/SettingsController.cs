/*
 * Manages CONFIG key/value rows in ASP.NET MVC: it lists the active rows, creates and edits them,
 * and soft-deletes them by setting SITUACAO to false. The constructor reads several CONFIG values
 * into ViewBag before any action runs, using the same BancoEntities context as the actions. Create
 * and Edit stamp audit columns from the USUARIO kept in Session, save, write an info log, and
 * redirect to Index with a message in TempData. Index moves that message into ViewData. Failures
 * write the user and the current action name through SaveLogError and set an error message.
 */
#pragma warning disable 1591

namespace Welbevel.CMS.Controllers
{
    using Models;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Web.Mvc;
    using System.Data.Entity;
    using System.Transactions;
    using Helpers;
    using System.Collections.Generic;
    using Models.Dto;
    using System.Text.RegularExpressions;

    [AuditoriaAtribute]
    [AuthorizeUser(LoginPage = "~/home", Modulo = "moduloconfig")]
    public class SettingsController : Controller
    {
        private BancoEntities db = new BancoEntities();
        public SettingsController()
        {
            // Each lookup takes the first matching VALOR, or null if the key is absent. Only the
            // first three lookups require SITUACAO, so an inactive row for the later keys such as
            // telefone can still be read.
            ViewBag.Empresa = db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DescriptionPage = db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DomainSite = db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // If no whatsapp row exists, concatenating null gives just "55". Otherwise the prefix
            // is prepended to the stored text, e.g. "55(12) 3456-7890".
            string whatsapp = "55" + db.CONFIG.Where(o => o.CHAVE == "whatsapp" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // Strips every run of non-alphanumeric characters, turning "55(12) 3456-7890" into
            // "551234567890". A match running past 1.5 seconds throws RegexMatchTimeoutException
            // in the constructor.
            ViewBag.Whatsapp = Regex.Replace(whatsapp, "[^0-9a-zA-Z]+", "", RegexOptions.None, TimeSpan.FromSeconds(1.5));
            ViewBag.Telefone = db.CONFIG.Where(c => c.CHAVE == "telefone").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.Endereco = db.CONFIG.Where(c => c.CHAVE == "site-endereco").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.HorarioAtendimento = db.CONFIG.Where(c => c.CHAVE == "horario-atendimento").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorFundoMenu = db.CONFIG.Where(c => c.CHAVE == "corfundomenu").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorPrincipal = db.CONFIG.Where(c => c.CHAVE == "corprincipal").Select(o => o.VALOR).FirstOrDefault();
        }

        // GET: Settings
        public ActionResult Index()
        {
            // Only one message is shown, and a success message takes precedence over an error.
            if (TempData["SUCESSO"] != null)
            {
                ViewData["SUCESSO"] = TempData["SUCESSO"];
            }
            else if (TempData["ERRO"] != null)
            {
                ViewData["ERRO"] = TempData["ERRO"];
            }

            // Lists only active rows, with the highest ID first.
            List<CONFIG> config = db.CONFIG.Where(o => o.SITUACAO).OrderByDescending(o => o.ID).ToList();
            return View(config);
        }

        // GET: Settings/Create
        [HttpGet]
        public ActionResult Create()
        {
            return View();
        }

        // POST: Settings/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        [ValidateInput(false)]
        public ActionResult Create(CONFIG config)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // SaveChanges and the info log both run inside the scope. If an exception
                    // skips Complete, the insert is rolled back.
                    using (TransactionScope TS = new TransactionScope())
                    {
                        config.SITUACAO = true;
                        config.DATAINC = DateTime.Now;
                        // The creator is taken from the session user rather than from the form.
                        config.USERINC = ((USUARIO)Session["USUARIO"]).ID;
                        db.CONFIG.Add(config);
                        db.SaveChanges();

                        Functions.SaveLogInfo(String.Format("{0}({1}) CREATE CONFIG ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, config.ID, config.CHAVE));
                        TS.Complete();
                    }

                    TempData["SUCESSO"] = ResourceMessage.MensagemSucessoCreate;
                    return RedirectToAction("Index");
                }
                else
                {
                    ViewData["ATENCAO"] = ResourceMessage.MensagemAtencaoCreate;
                    return View(config);
                }
            }
            catch
            {
                StackTrace stackTrace = new StackTrace();
                // Frame 0 of a StackTrace built here is this action itself, so the log records the
                // controller's full type name and the method name.
                Functions.SaveLogError(String.Format("{0}({1}) - {2} - {3}", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, stackTrace.GetFrame(0).GetMethod().ReflectedType.FullName, stackTrace.GetFrame(0).GetMethod().Name));
                TempData["ERRO"] = ResourceMessage.MensagemErroCreate;
                return View(config);
            }
        }

        // GET: Settings/Edit/5
        [HttpGet]
        public ActionResult Edit(int id)
        {
            CONFIG config = db.CONFIG.Find(id);
            if (config == null)
            {
                return HttpNotFound();
            }

            return View(config);
        }

        // POST: Settings/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        [ValidateInput(false)]
        public ActionResult Edit(CONFIG config)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    using (TransactionScope TS = new TransactionScope())
                    {
                        // Saving an edit always marks the row active again, even if it had been
                        // deleted.
                        config.SITUACAO = true;
                        config.DATAALT = DateTime.Now;
                        config.USERALT = ((USUARIO)Session["USUARIO"]).ID;
                        // Marking the entity Modified writes every mapped column from the posted
                        // object. Columns the form does not post, such as DATAINC or USERINC, are
                        // saved with whatever the model binder left in them.
                        db.Entry(config).State = System.Data.Entity.EntityState.Modified;
                        db.SaveChanges();
                        TS.Complete();
                    }

                    // Unlike Create, this log is written after the transaction has completed.
                    Functions.SaveLogInfo(String.Format("{0}({1}) EDIT CONFIG ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, config.ID, config.CHAVE));

                    TempData["SUCESSO"] = ResourceMessage.MensagemSucessoEdit;
                    return RedirectToAction("Index");
                }
                else
                {
                    ViewData["ATENCAO"] = ResourceMessage.MensagemAtencaoEdit;
                    return View(config);
                }
            }
            catch
            {
                StackTrace stackTrace = new StackTrace();
                Functions.SaveLogError(String.Format("{0}({1}) - {2} - {3}", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, stackTrace.GetFrame(0).GetMethod().ReflectedType.FullName, stackTrace.GetFrame(0).GetMethod().Name));
                TempData["ERRO"] = ResourceMessage.MensagemErroEdit;
                return View(config);
            }
        }

        // POST: Settings/Delete/5
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Delete(int id)
        {
            try
            {
                // An unknown id makes Find return null. The next line then throws, and the catch
                // reports it as a delete error.
                CONFIG config = db.CONFIG.Find(id);
                // The row is only flagged inactive, so Index stops listing it while Edit can still
                // load it by id. No TransactionScope wraps this single save.
                config.SITUACAO = false;
                db.SaveChanges();
                Functions.SaveLogInfo(String.Format("{0}({1}) DELETE CONFIG ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, config.ID, config.CHAVE));

                TempData["SUCESSO"] = ResourceMessage.MensagemSucessoDelete;
                return RedirectToAction("Index");
            }
            catch
            {
                StackTrace stackTrace = new StackTrace();
                Functions.SaveLogError(String.Format("{0}({1}) - {2} - {3}", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, stackTrace.GetFrame(0).GetMethod().ReflectedType.FullName, stackTrace.GetFrame(0).GetMethod().Name));
                TempData["ERRO"] = ResourceMessage.MensagemErroDelete;
                // Both outcomes redirect, so Index shows the TempData message on the next request.
                return RedirectToAction("Index");
            }
        }
    }
}
#pragma warning restore 1591
