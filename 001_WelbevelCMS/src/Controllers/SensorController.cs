/*
 * Manages sensor records: it lists the active ones, creates and edits them with an optional image
 * upload saved to disk, and soft-deletes them. The constructor loads site settings from the CONFIG
 * table into ViewBag before any action runs. Create and Edit build a slug from the title, stamp
 * the user from Session["USUARIO"] and the current time, and store an uploaded image under a new
 * GUID name. Each POST action reports its outcome through TempData "SUCESSO" or "ERRO", and Index
 * copies that to ViewData after the redirect. One BancoEntities context serves the constructor and
 * all actions, and Dispose releases it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using Welbevel.CMS.Models;
using Welbevel.CMS.Models.Dto;
using Welbevel.CMS.Helpers;
using System.Web.Configuration;
using System.Net.Mail;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Net.Http;
using Newtonsoft.Json;
using System.Transactions;
using Welbevel.Util;

namespace Welbevel.CMS.Controllers
{
    [AuditoriaAtribute]
    [AuthorizeUser(LoginPage = "~/home", Modulo = "modulo-sensor")]
    public class SensorController : Controller
    {
        /// <summary>
        /// Created with the controller and shared by the constructor queries and every action, so
        /// entities loaded in one step stay tracked for the next SaveChanges.
        /// </summary>
        BancoEntities db = new BancoEntities();

        /// <summary>
        /// Every instance runs these CONFIG lookups, whichever action is called. FirstOrDefault
        /// yields null when no row matches a key. The first four lookups take only rows with
        /// SITUACAO set; the rest take the first row for the key whatever its SITUACAO.
        /// </summary>
        public SensorController()
        {
            //Carrega as configuracoes do site das view
            ViewBag.Empresa = (db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault());
            ViewBag.DescriptionPage = (db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault());
            ViewBag.DomainSite = (db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault());
            // Prefixes "55" and then strips every character that is not a letter or digit, so
            // "(11) 98765-4321" becomes "5511987654321". With no matching row the null value
            // concatenates as empty and the result is just "55". A match running longer than 1.5
            // seconds throws RegexMatchTimeoutException.
            ViewBag.Whatsapp = Regex.Replace("55"+ (db.CONFIG.Where(o => o.CHAVE == "whatsapp" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault()), @"[^0-9a-zA-Z]+", "", RegexOptions.None, TimeSpan.FromSeconds(1.5));
            ViewBag.Telefone = (db.CONFIG.Where(c => c.CHAVE == "telefone").Select(o => o.VALOR).FirstOrDefault());
            ViewBag.Endereco = (db.CONFIG.Where(c => c.CHAVE == "site-endereco").Select(o => o.VALOR).FirstOrDefault());
            ViewBag.HorarioAtendimento = (db.CONFIG.Where(c => c.CHAVE == "horario-atendimento").Select(o => o.VALOR).FirstOrDefault());
            ViewBag.EmailGeral = (db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault());
            ViewBag.EmailGeral = (db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault());
            ViewBag.CorFundoMenu = (db.CONFIG.Where(c => c.CHAVE == "corfundomenu").Select(o => o.VALOR).FirstOrDefault());
            ViewBag.CorPrincipal = (db.CONFIG.Where(c => c.CHAVE == "corprincipal").Select(o => o.VALOR).FirstOrDefault());
        }

        [HttpGet]
        public ActionResult Index()
        {
            // The POST actions fill TempData before redirecting here. SUCESSO wins when both keys
            // are set, so only one message reaches the view.
            if (TempData["SUCESSO"] != null)
            {
                ViewData["SUCESSO"] = TempData["SUCESSO"];
            }
            else if (TempData["ERRO"] != null)
            {
                ViewData["ERRO"] = TempData["ERRO"];
            }

            // Rows soft-deleted by Delete have SITUACAO false and are left out. The newest IDs
            // come first.
            var lista = db.SENSOR.Where(o => o.SITUACAO).OrderByDescending(o => o.ID).ToList();

            return View(lista);
        }

        [HttpGet]
        public ActionResult Create()
        {
            return View();
        }

        [HttpPost]
        [ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Create(FormCollection form, SENSOR sensor, HttpPostedFileBase arquivo)
        {
            try
            {

                // SaveChanges enlists in this scope, and leaving the block without Complete rolls
                // the insert back. The image written to disk earlier is not part of the
                // transaction.
                using (TransactionScope scope = new TransactionScope())
                {
                    if (ModelState.IsValid)
                    {
                        sensor.ATIVO = true;
                        sensor.DATAINC = DateTime.Now;
                        // Unlike Edit, no slug uniqueness check is made on insert.
                        sensor.SLUG = GeralApp.RemoveCaracteresEspeciais(sensor.TITULO, false, true);
                        sensor.SITUACAO = true;
                        sensor.USERINC = ((USUARIO)Session["USUARIO"]).ID;

                        // The check looks only at the file name's extension, not at the uploaded
                        // bytes.
                        if (arquivo != null && IsImagem(arquivo.FileName))
                        {
                            //Salva as Imagens em Disco
                            string path = WebConfigurationManager.AppSettings["linkContent"] + "/upload/servicos/";

                            if (!Directory.Exists(Server.MapPath(path)))
                            {
                                Directory.CreateDirectory(Server.MapPath(path));
                            }

                            // A GUID name with the client's extension kept, for example "foto.JPG"
                            // becomes "<guid>.JPG". This avoids clashes between uploads. Only this
                            // name is stored, and Edit rebuilds the URL from the same folder.
                            string arquivoDir = Guid.NewGuid() + Path.GetExtension(arquivo.FileName);

                            string pathArq = Server.MapPath(path + arquivoDir);

                            arquivo.SaveAs(pathArq);
                            sensor.IMAGEM_PRINCIPAL = arquivoDir;
                        }

                        db.SENSOR.Add(sensor);
                        db.SaveChanges();
                        scope.Complete();
                    }
                    else
                    {
                        // Nothing has been written yet, so the scope is disposed without Complete
                        // and the form comes back with the posted values.
                        ViewData["ATENCAO"] = ResourceMessage.MensagemAtencaoCreate;
                        return View(sensor);
                    }

                    TempData["SUCESSO"] = "Item adicionado com sucesso!";

                    // Logged after SaveChanges, so sensor.ID already holds the key the database
                    // generated.
                    Functions.SaveLogInfo(string.Format("{0}({1}) CREATE SENSOR ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN,
                   ((USUARIO)Session["USUARIO"]).ID, sensor.ID, sensor.TITULO));

                    return RedirectToAction("Index");
                }
            }
            catch
            {
                // Frame 0 of a new StackTrace is the current method, so the log records this
                // controller's type and the action name.
                var trace = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}",
                    ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, trace.GetFrame(0).GetMethod().ReflectedType.FullName,
                    trace.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = "Falha ao criar item";
                return View(sensor);
            }
        }

        [HttpGet]
        public ActionResult Edit(int id = 0)
        {
            try
            {
                // Find looks up by primary key and does not filter on SITUACAO, so soft-deleted
                // rows open here too. A missing id binds to 0.
                var sensor = db.SENSOR.Find(id);
                if (sensor == null)
                {
                    return HttpNotFound();
                }

                //cria lista com os tipos de ativo
                List<SelectListItem> Items = new List<SelectListItem>();
                Items.Add(new SelectListItem { Value = "true", Text = "Active" });
                Items.Add(new SelectListItem { Value = "false", Text = "Inactive" });

                // Preselects the entry that matches the sensor's current ATIVO value.
                ViewBag.ListaAtivo = new SelectList(Items, "Value", "Text", sensor.ATIVO);

                if (sensor.IMAGEM_PRINCIPAL != null)
                {
                    // Combines the same configured folder used when saving the upload with the
                    // stored file name.
                    ViewBag.ImagemPrincipal = Url.Content(WebConfigurationManager.AppSettings["linkContent"] + "/upload/servicos/" + sensor.IMAGEM_PRINCIPAL);
                }

                return View(sensor);
            }
            catch
            {
                return View();
            }
        }

        [HttpPost]
        [ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Edit(FormCollection form, SENSOR sensor, HttpPostedFileBase arquivo)
        {
            try
            {
                bool ativo = sensor.ATIVO;
                if (ModelState.IsValid)
                {
                    //setar manualmente nova situação
                    sensor.ATIVO = ativo;

                    sensor.SLUG = GeralApp.RemoveCaracteresEspeciais(sensor.TITULO, false, true);
                    sensor.USERALT = ((USUARIO)Session["USUARIO"]).ID;
                    sensor.DATAALT = DateTime.Now;

                    // A new upload replaces the stored name, and the previous file stays on disk.
                    if (arquivo != null && IsImagem(arquivo.FileName))
                    {
                        //Salva as Imagens em Disco
                        string path = WebConfigurationManager.AppSettings["linkContent"] + "/upload/servicos/";

                        if (!Directory.Exists(Server.MapPath(path)))
                        {
                            Directory.CreateDirectory(Server.MapPath(path));
                        }

                        string arquivoDir = Guid.NewGuid() + Path.GetExtension(arquivo.FileName);

                        string pathArq = Server.MapPath(path + arquivoDir);

                        arquivo.SaveAs(pathArq);
                        sensor.IMAGEM_PRINCIPAL = arquivoDir;
                    }

                    // Looks for another sensor with the same slug; for example, "sensor-x" on ID 7
                    // becomes "sensor-x_7". Rows deleted by Delete carry "item-deletado" and only
                    // collide if the title yields that slug.
                    var existe = db.SENSOR.Where(x => x.SLUG == sensor.SLUG && x.ID != sensor.ID).FirstOrDefault();
                    if (existe != null)
                    {
                        sensor.SLUG = sensor.SLUG + "_" + sensor.ID.ToString();
                    }

                    // Marking the posted object Modified writes every mapped column from the bound
                    // values. Any column the form does not post, such as DATAINC or USERINC, is
                    // saved with whatever the model binder left in it. No TransactionScope wraps
                    // this save.
                    db.Entry(sensor).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();

                    TempData["SUCESSO"] = "Item editado com sucesso!";

                    Functions.SaveLogInfo(string.Format("{0}({1}) EDIT SENSOR ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN,
                    ((USUARIO)Session["USUARIO"]).ID, sensor.ID, sensor.TITULO));

                    return RedirectToAction("Index");
                }

                //cria lista com os tipos de ativo
                List<SelectListItem> Items = new List<SelectListItem>();
                Items.Add(new SelectListItem { Value = "true", Text = "Ativo" });
                Items.Add(new SelectListItem { Value = "false", Text = "Inativo" });

                // On a failed validation the dropdown has to be rebuilt, because ViewBag does not
                // survive from the GET.
                ViewBag.ListaAtivo = new SelectList(Items, "Value", "Text", sensor.ATIVO);

                return View(sensor);
            }
            catch
            {
                var trace = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}",
                    ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, trace.GetFrame(0).GetMethod().ReflectedType.FullName,
                    trace.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = "Falha ao criar item";
                // Returns the view without a model, so the form renders empty.
                return View();
            }
        }

        /// <summary>
        /// A soft delete: the row stays but is hidden from Index. Replacing the slug keeps it from
        /// triggering Edit's duplicate-slug suffix for other sensors.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Delete(int id)
        {
            try
            {
                // The loaded entity is tracked by the context, so SaveChanges writes only the
                // columns changed below.
                var sensor = db.SENSOR.Where(o => o.ID == id).FirstOrDefault();

                if (sensor != null)
                {
                    sensor.SLUG = "item-deletado";
                    sensor.ATIVO = false;
                    sensor.SITUACAO = false;
                    sensor.DATAALT = DateTime.Now;
                    sensor.USERALT = ((USUARIO)Session["USUARIO"]).ID;
                    db.SaveChanges();

                    TempData["SUCESSO"] = "Item deletado com sucesso!";

                    Functions.SaveLogInfo(string.Format("{0}({1}) DELETE SENSOR ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN,
                    ((USUARIO)Session["USUARIO"]).ID, sensor.ID, sensor.TITULO));
                    return RedirectToAction("Index");
                }
                else
                {
                    TempData["ERRO"] = "Falha ao deletar item";
                    return RedirectToAction("Index");
                }
            }
            catch
            {
                var trace = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}",
                    ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, trace.GetFrame(0).GetMethod().ReflectedType.FullName,
                    trace.GetFrame(0).GetMethod().Name));
                return View();
            }
        }

        /// <summary>
        /// Maps the extension to a MIME type through a dummy file name: ".png" gives "image/png"
        /// and passes, while ".pdf" gives "application/pdf" and fails. A null or extensionless name
        /// returns false before the lookup.
        /// </summary>
        internal static bool IsImagem(string nomeArquivo)
        {
            string extensao = Path.GetExtension(nomeArquivo ?? string.Empty);
            if (string.IsNullOrEmpty(extensao))
            {
                return false;
            }

            string tipo = MimeMapping.GetMimeMapping("arquivo" + extensao);
            return tipo.StartsWith("image/", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Releases the shared context before the base controller's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
