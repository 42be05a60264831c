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
        BancoEntities db = new BancoEntities();

        public SensorController()
        {
            //Carrega as configuracoes do site das view
            ViewBag.Empresa = (db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault());
            ViewBag.DescriptionPage = (db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault());
            ViewBag.DomainSite = (db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault());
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
            if (TempData["SUCESSO"] != null)
            {
                ViewData["SUCESSO"] = TempData["SUCESSO"];
            }
            else if (TempData["ERRO"] != null)
            {
                ViewData["ERRO"] = TempData["ERRO"];
            }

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
        public ActionResult Create(FormCollection form, SENSOR blog, HttpPostedFileBase arquivo)
        {
            try
            {

                using (TransactionScope scope = new TransactionScope())
                {
                    if (ModelState.IsValid)
                    {
                        blog.ATIVO = true;
                        blog.DATAINC = DateTime.Now;
                        blog.SLUG = GeralApp.RemoveCaracteresEspeciais(blog.TITULO, false, true);
                        blog.SITUACAO = true;
                        blog.USERINC = ((USUARIO)Session["USUARIO"]).ID;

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
                            blog.IMAGEM_PRINCIPAL = arquivoDir;
                        }

                        db.SENSOR.Add(blog);
                        db.SaveChanges();
                        scope.Complete();
                    }
                    else
                    {
                        ViewData["ATENCAO"] = ResourceMessage.MensagemAtencaoCreate;
                        return View(blog);
                    }

                    TempData["SUCESSO"] = "Item adicionado com sucesso!";

                    Functions.SaveLogInfo(string.Format("{0}({1}) CREATE SENSOR ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN,
                   ((USUARIO)Session["USUARIO"]).ID, blog.ID, blog.TITULO));

                    return RedirectToAction("Index");
                }
            }
            catch
            {
                var trace = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}",
                    ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, trace.GetFrame(0).GetMethod().ReflectedType.FullName,
                    trace.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = "Falha ao criar item";
                return View(blog);
            }
        }

        [HttpGet]
        public ActionResult Edit(int id = 0)
        {
            try
            {
                var noticia = db.SENSOR.Find(id);
                if (noticia == null)
                {
                    return HttpNotFound();
                }

                //cria lista com os tipos de ativo
                List<SelectListItem> Items = new List<SelectListItem>();
                Items.Add(new SelectListItem { Value = "true", Text = "Active" });
                Items.Add(new SelectListItem { Value = "false", Text = "Inactive" });

                ViewBag.ListaAtivo = new SelectList(Items, "Value", "Text", noticia.ATIVO);

                if (noticia.IMAGEM_PRINCIPAL != null)
                {
                    ViewBag.ImagemPrincipal = Url.Content(WebConfigurationManager.AppSettings["linkContent"] + "/upload/servicos/" + noticia.IMAGEM_PRINCIPAL);
                }

                return View(noticia);
            }
            catch
            {
                return View();
            }
        }

        [HttpPost]
        [ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Edit(FormCollection form, SENSOR noticia, HttpPostedFileBase arquivo)
        {
            try
            {
                bool ativo = Convert.ToBoolean(noticia.ATIVO);
                if (ModelState.IsValid)
                {
                    //setar manualmente nova situação
                    noticia.ATIVO = ativo;

                    noticia.SLUG = GeralApp.RemoveCaracteresEspeciais(noticia.TITULO, false, true);
                    noticia.USERALT = ((USUARIO)Session["USUARIO"]).ID;
                    noticia.DATAALT = DateTime.Now;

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
                        noticia.IMAGEM_PRINCIPAL = arquivoDir;
                    }

                    var existe = db.SENSOR.Where(x => x.SLUG == noticia.SLUG && x.ID != noticia.ID).FirstOrDefault();
                    if (existe != null)
                    {
                        noticia.SLUG = noticia.SLUG + "_" + noticia.ID.ToString();
                    }

                    db.Entry(noticia).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();

                    TempData["SUCESSO"] = "Item editado com sucesso!";

                    Functions.SaveLogInfo(string.Format("{0}({1}) EDIT SENSOR ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN,
                    ((USUARIO)Session["USUARIO"]).ID, noticia.ID, noticia.TITULO));

                    return RedirectToAction("Index");
                }

                //cria lista com os tipos de ativo
                List<SelectListItem> Items = new List<SelectListItem>();
                Items.Add(new SelectListItem { Value = "true", Text = "Ativo" });
                Items.Add(new SelectListItem { Value = "false", Text = "Inativo" });

                ViewBag.ListaAtivo = new SelectList(Items, "Value", "Text", noticia.ATIVO);

                return View(noticia);
            }
            catch
            {
                var trace = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}",
                    ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, trace.GetFrame(0).GetMethod().ReflectedType.FullName,
                    trace.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = "Falha ao criar item";
                return View();
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Delete(int id)
        {
            try
            {
                var _data = db.SENSOR.Where(o => o.ID == id).FirstOrDefault();

                if (_data != null)
                {
                    _data.SLUG = "item-deletado";
                    _data.ATIVO = false;
                    _data.SITUACAO = false;
                    _data.DATAALT = DateTime.Now;
                    _data.USERALT = ((USUARIO)Session["USUARIO"]).ID;
                    db.SaveChanges();

                    TempData["SUCESSO"] = "Item deletado com sucesso!";

                    Functions.SaveLogInfo(string.Format("{0}({1}) DELETE SENSOR ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN,
                    ((USUARIO)Session["USUARIO"]).ID, _data.ID, _data.TITULO));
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

        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
