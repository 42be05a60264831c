/*
 * Serves the admin pages that list, create, edit and soft-delete ROOM records, and that add or
 * remove the ROOM_TIME entries attached to a room. Each controller instance opens one
 * BancoEntities context, which the constructor uses to fill shared ViewBag settings from CONFIG
 * and every action then reuses. Write actions record a success or error text in TempData and
 * redirect, so Index or Time can show it on the next request. Deletes only clear flags, and reads
 * filter on SITUACAO, so removed rows stay in the database but drop out of the lists.
 */
#pragma warning disable 1591

namespace Welbevel.CMS.Controllers
{
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Transactions;
    using System.Web;
    using System.Web.Configuration;
    using System.Web.Mvc;
    using System;
    using System.Collections.Generic;
    using Welbevel.Util;
    using Welbevel.CMS.Helpers;
    using Welbevel.CMS.Models;
    using Welbevel.CMS.Models.Dto;

    /// <summary>
    /// Both attributes sit on the class, so they apply to every action below, read and write alike.
    /// </summary>
    [AuditoriaAtribute]
    [AuthorizeUser(LoginPage = "~/home", Modulo = "modulo-room")]
    public class RoomController : Controller
    {
        /// <summary>
        /// One context per controller instance; the constructor and all actions share it, and
        /// Dispose releases it at the end of the request.
        /// </summary>
        private BancoEntities db = new BancoEntities();
        /// <summary>
        /// Each setting is the VALOR of the first CONFIG row with that CHAVE, or null if there is
        /// none; the first four lookups also require SITUACAO to be true, the later ones do not.
        /// </summary>
        public RoomController()
        {
            ViewBag.Empresa = db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DescriptionPage = db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DomainSite = db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // The country prefix is prepended before cleaning. A stored "(11) 9999-0000" becomes
            // "5511999990000", and a missing setting leaves just "55".
            string whatsapp = "55" + db.CONFIG.Where(o => o.CHAVE == "whatsapp" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // Removes every run of characters that are not ASCII letters or digits. The 1.5 second
            // timeout makes the regex throw rather than hang on a slow match.
            ViewBag.Whatsapp = System.Text.RegularExpressions.Regex.Replace(whatsapp, @"[^0-9a-zA-Z]+", "", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1.5));           
            ViewBag.Telefone = db.CONFIG.Where(c => c.CHAVE == "telefone").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.Endereco = db.CONFIG.Where(c => c.CHAVE == "site-endereco").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.HorarioAtendimento = db.CONFIG.Where(c => c.CHAVE == "horario-atendimento").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorFundoMenu = db.CONFIG.Where(c => c.CHAVE == "corfundomenu").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorPrincipal = db.CONFIG.Where(c => c.CHAVE == "corprincipal").Select(o => o.VALOR).FirstOrDefault();
        }

        [HttpGet]
        public ActionResult Index()
        {
            // Moves the message left by the last redirect into ViewData for this view; if both
            // keys are set, only SUCESSO is shown.
            if (TempData["SUCESSO"] != null)
            {
                ViewData["SUCESSO"] = TempData["SUCESSO"];
            }
            else if (TempData["ERRO"] != null)
            {
                ViewData["ERRO"] = TempData["ERRO"];
            }
            // Only rows with SITUACAO true are listed, so soft-deleted rooms disappear. Highest ID
            // comes first, which puts the newest room at the top.
            List<ROOM> lista = db.ROOM.Where(o => o.SITUACAO).OrderByDescending(o => o.ID).ToList();
            return View(lista);
        }

        [HttpGet]
        public ActionResult Create()
        {
            return View();
        }

        /// <summary>
        /// ValidateInput(false) lets posted fields contain HTML markup, and the anti-forgery token
        /// from the form must match.
        /// </summary>
        [HttpPost, ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Create(FormCollection form, ROOM room, HttpPostedFileBase arquivo)
        {
            try
            {
                // The database insert only commits when scope.Complete runs; any other exit
                // disposes the scope and rolls it back.
                using (TransactionScope scope = new TransactionScope())
                {
                    if (ModelState.IsValid)
                    {

                        room.ATIVO = (true);
                        room.DATAINC = DateTime.Now;
                        // The slug is derived from the title on every save and cannot be set by
                        // the form.
                        room.SLUG = GeralApp.RemoveCaracteresEspeciais(room.TITULO, false, true);
                        room.SITUACAO = true;
                        // Reads the logged-in user's ID from the session entry USUARIO.
                        room.USERINC = ((USUARIO)Session["USUARIO"]).ID;

                        // The upload is skipped when no file was posted or
                        // SensorController.IsImagem rejects the file name, and the room is then
                        // saved without a main image.
                        if (arquivo != null && SensorController.IsImagem(arquivo.FileName))
                        {
                            // The folder is the linkContent app setting plus a fixed subfolder; it
                            // is created on first use.
                            string caminho = WebConfigurationManager.AppSettings["linkContent"] + "/upload/servicos/";

                            if (!Directory.Exists(Server.MapPath(caminho)))
                            {
                                Directory.CreateDirectory(Server.MapPath(caminho));
                            }

                            // A new GUID replaces the uploaded name and the original extension is
                            // kept, so "foto.PNG" is saved as "<guid>.PNG". Only this file name is
                            // stored, not the full path.
                            string nomeArquivo = Guid.NewGuid().ToString() + Path.GetExtension(arquivo.FileName);
                            string salvarComo = Server.MapPath(caminho + nomeArquivo);
                            arquivo.SaveAs(salvarComo);
                            room.IMAGEM_PRINCIPAL = nomeArquivo;
                        }

                        db.ROOM.Add(room);
                        db.SaveChanges();

                        scope.Complete();
                    }
                    else
                    {
                        // Invalid input redisplays the form with the posted values, and nothing is
                        // written.
                        ViewData["ATENCAO"] = ResourceMessage.MensagemAtencaoCreate;
                        return View(room);
                    }

                    ///mensagem
                    TempData["SUCESSO"] = ("Item adicionado com sucesso!");

                    // room.ID is read after SaveChanges, when the database has assigned it.
                    Functions.SaveLogInfo(string.Format("{0}({1}) CREATE ROOM ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, room.ID, room.TITULO));

                    return RedirectToAction("Index");
                }
            }
            catch
            { 
                //saveLog
                StackTrace stackTrace = new StackTrace();
                // Frame 0 of a new StackTrace is the method that built it, so the log line names
                // this controller's type and the current action.
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, stackTrace.GetFrame(0).GetMethod().ReflectedType.FullName, stackTrace.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = ("Falha ao criar item");

                return View(room);
            }
        }

        [HttpGet]
        public ActionResult Edit(int id = 0)
        {            
            try
            {
                // Find looks the room up by primary key; an unknown id, including the default 0,
                // returns 404.
                ROOM room = db.ROOM.Find(id);
                if (room == null)
                {
                    return HttpNotFound();
                }

                List<SelectListItem> lista = new List<SelectListItem>();
                lista.Add(new SelectListItem { Value = "true", Text = "Active" });
                lista.Add(new SelectListItem { Value = "false", Text = "Inactive" });
                // The dropdown's selected item follows the room's current ATIVO value.
                ViewBag.ListaAtivo = new SelectList(lista, "Value", "Text", room.ATIVO);

                // Builds the preview URL from the same folder that Create and Edit save into.
                if (room.IMAGEM_PRINCIPAL != null) ViewBag.ImagemPrincipal = Url.Content(WebConfigurationManager.AppSettings["linkContent"] + "/upload/servicos/" + room.IMAGEM_PRINCIPAL);

                return View(room);
            }
            catch
            {
                return View();
            }
        }

        [HttpPost, ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Edit(FormCollection form, ROOM room, HttpPostedFileBase arquivo)
        {

            try
            {
                bool ativo = room.ATIVO;

                // Every change below happens only when model binding produced a valid room.
                if (ModelState.IsValid)
                {
                    room.ATIVO = (ativo);
                    room.SLUG = GeralApp.RemoveCaracteresEspeciais(room.TITULO, false, true);
                    room.USERALT = ((USUARIO)Session["USUARIO"]).ID;
                    room.DATAALT = DateTime.Now;
                    
                    // With no valid new file, IMAGEM_PRINCIPAL keeps whatever value was bound from
                    // the posted form.
                    if (arquivo != null && SensorController.IsImagem(arquivo.FileName))
                    {
                        string caminho = WebConfigurationManager.AppSettings["linkContent"] + "/upload/servicos/";

                        if (!Directory.Exists(Server.MapPath(caminho)))
                        {
                            Directory.CreateDirectory(Server.MapPath(caminho));
                        }

                        string nomeArquivo = Guid.NewGuid().ToString() + Path.GetExtension(arquivo.FileName);
                        string salvarComo = Server.MapPath(caminho + nomeArquivo);
                        arquivo.SaveAs(salvarComo);
                        room.IMAGEM_PRINCIPAL = nomeArquivo;
                    }

                    // Looks for another room with the same slug. If one exists, the ID is
                    // appended: slug "sala-a" on room 12 becomes "sala-a_12".
                    var busca = db.ROOM.Where(x => x.SLUG == room.SLUG && x.ID != room.ID).FirstOrDefault();
                    if (busca != null)
                    {
                        room.SLUG = room.SLUG + "_" + room.ID.ToString();
                    }

                    // Marking the bound object Modified makes Entity Framework update every mapped
                    // column from it, not only the fields that changed.
                    db.Entry(room).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();
                    TempData["SUCESSO"] = ("Item editado com sucesso!");

                    Functions.SaveLogInfo(string.Format("{0}({1}) EDIT ROOM ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, room.ID, room.TITULO));
                    return RedirectToAction("Index");
                }

                ///carregar combo
                List<SelectListItem> datas = new List<SelectListItem>();
                datas.Add(new SelectListItem { Value = "true", Text = "Ativo" });
                datas.Add(new SelectListItem { Value = "false", Text = "Inativo" });
                // Rebuilds the dropdown so the redisplayed form keeps the posted ATIVO selection.
                ViewBag.ListaAtivo = new SelectList(datas, "Value", "Text", room.ATIVO);

                return View(room);
            }
            catch
            {
                //saveLog
                StackTrace stackTrace = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, stackTrace.GetFrame(0).GetMethod().ReflectedType.FullName, stackTrace.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = ("Falha ao criar item");

                return View();
            }
        }

        [HttpGet]
        public ActionResult Time(int id = 0)
        {
            // Day values run from 1 for Sunday to 7 for Saturday.
            List<SelectListItem> semanas = new List<SelectListItem>();
            semanas.Add(new SelectListItem { Value = "1", Text = "Sunday" });
            semanas.Add(new SelectListItem { Value = "2", Text = "Monday" });
            semanas.Add(new SelectListItem { Value = "3", Text = "Tuesday" });
            semanas.Add(new SelectListItem { Value = "4", Text = "Wednesday" });
            semanas.Add(new SelectListItem { Value = "5", Text = "Thursday" });
            semanas.Add(new SelectListItem { Value = "6", Text = "Friday" });
            semanas.Add(new SelectListItem { Value = "7", Text = "Saturday" });
            ViewBag.ListaSemana = semanas;

            ViewBag.RoomId = id;
            // Only sensors that are both ATIVO and SITUACAO are offered.
            ViewBag.ListSensor = db.SENSOR.Where(x => x.ATIVO && x.SITUACAO).Select(x => new SelectListItem { Text = x.TITULO, Value = x.ID.ToString() }).ToList();
            // Lists the room's schedule entries that are not soft-deleted.
            ViewBag.ListaTimes = db.ROOM_TIME.Where(x => x.ROOM_ID == id && x.SITUACAO).ToList();
            
            return View();
        }
        
        [HttpPost, ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Time(ROOM_TIME model, FormCollection form)
        {
            try
            {
                // The room comes from the ROOM_ID form field. A missing field converts to 0, and
                // non-numeric text throws, which the catch below handles.
                model.ROOM_ID = Convert.ToInt32(form["ROOM_ID"]);
                model.USERINC = ((USUARIO)Session["USUARIO"]).ID;
                model.DATAINC = DateTime.Now;
                model.SITUACAO = true;

                db.ROOM_TIME.Add(model);
                db.SaveChanges();

                ///mensagem
                TempData["SUCESSO"] = ("Item adicionado com sucesso!");

                Functions.SaveLogInfo(string.Format("{0}({1}) CREATE ROOM TIME ({2})", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, model.ID));
                // Returns to the same room's Time page, where the new entry now shows in the list.
                return RedirectToAction("time", "room", new { id = form["ROOM_ID"] });
            }
            catch (Exception)
            { 
                //saveLog
                StackTrace stackTrace = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, stackTrace.GetFrame(0).GetMethod().ReflectedType.FullName, stackTrace.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = ("Falha ao criar item");

                return View();
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult TimeDelete(int id)
        {
            try
            {
                // An unknown id takes the else branch and sends the user to the room list with an
                // error.
                ROOM_TIME roomTime = db.ROOM_TIME.Where(o => o.ID == id).FirstOrDefault();
                if (roomTime != null)
                {

                    roomTime.DATAALT = DateTime.Now;
                    roomTime.USERALT = ((USUARIO)Session["USUARIO"]).ID; //pegar o usuario
                    // A soft delete: the row stays in the database, but Time no longer lists it
                    // because it filters on SITUACAO.
                    roomTime.SITUACAO = false;

                    db.SaveChanges();

                    ///mensagem
                    TempData["SUCESSO"] = ("Item deletado com sucesso!");

                    Functions.SaveLogInfo(string.Format("{0}({1}) DELETE ROOM TIME ({2})", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, roomTime.ID));

                    // Redirects to the schedule page of the room that owned the entry.
                    return RedirectToAction("time", "room", new { id = roomTime.ROOM_ID });
                }
                else
                {
                    TempData["ERRO"] = ("Falha ao deletar item");
                    return RedirectToAction("Index");
                }
            }
            catch
            {
                //saveLog
                StackTrace stackTrace = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, stackTrace.GetFrame(0).GetMethod().ReflectedType.FullName, stackTrace.GetFrame(0).GetMethod().Name));
                return View();
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Delete(int id)
        {
            try
            {
                ROOM room = db.ROOM.Where(o => o.ID == id).FirstOrDefault();
                if (room != null)
                {
                    
                    // Every deleted room gets this same slug. ATIVO and SITUACAO are both cleared,
                    // so Index hides it, and its ROOM_TIME rows are not changed.
                    room.SLUG = "item-deletado";
                    room.ATIVO = false;
                    room.SITUACAO = false;
                    room.DATAALT = DateTime.Now;
                    room.USERALT = ((USUARIO)Session["USUARIO"]).ID; //pegar o usuario

                    db.SaveChanges();

                    ///mensagem
                    TempData["SUCESSO"] = ("Item deletado com sucesso!");

                    Functions.SaveLogInfo(string.Format("{0}({1}) DELETE ROOM ({2} {3})", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, room.ID, room.TITULO));

                    return RedirectToAction("Index");
                }
                else
                {
                    TempData["ERRO"] = ("Falha ao deletar item");
                    return RedirectToAction("Index");
                }
            }
            catch
            {
                //saveLog
                StackTrace stackTrace = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}", ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, stackTrace.GetFrame(0).GetMethod().ReflectedType.FullName, stackTrace.GetFrame(0).GetMethod().Name));
                return View();
            }
        }

        /// <summary>
        /// Disposes the shared context before the base controller is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }

    }
}
