/*
 * Manages back-office user accounts: it lists records that are still in use, creates and edits
 * users, and switches accounts between enabled and disabled. Each controller instance opens one
 * BancoEntities context, uses it in the constructor to load site settings from CONFIG into
 * ViewBag, reuses it in every action, and releases it in Dispose. Each POST action saves through
 * the context and logs the outcome with the session user's login and ID. It then stores a message
 * in TempData and redirects to Index, which copies that message into ViewData.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Welbevel.CMS.Models;
using Welbevel.CMS.Models.Dto;
using Welbevel.Util;
using Welbevel.CMS.Helpers;
using System.Transactions;
using System.Text.RegularExpressions;
using System.Net.Mail;

namespace Welbevel.CMS.Controllers
{
    [AuditoriaAtribute]
    [AuthorizeUser(LoginPage = "~/home", Modulo = "modulousuario")]
    public class UsuarioController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by the constructor and all actions; Dispose
        /// releases it.
        /// </summary>
        private BancoEntities db = new BancoEntities();
        public UsuarioController()
        {
            // Each setting is a separate query on CONFIG; FirstOrDefault leaves the ViewBag entry
            // null when no row has the key (and, for the first four, SITUACAO true).
            ViewBag.Empresa = db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DescriptionPage = db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DomainSite = db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // Concatenating with a null value still yields "55", so the next line never receives
            // null.
            string whatsapp = "55" + db.CONFIG.Where(o => o.CHAVE == "whatsapp" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // Strips every run of characters other than letters and digits, e.g. "55" + "(11)
            // 9999-0000" becomes "551199990000"; a match that runs past 1.5 seconds throws
            // RegexMatchTimeoutException.
            ViewBag.Whatsapp = Regex.Replace(whatsapp, "[^0-9a-zA-Z]+", "", RegexOptions.None, TimeSpan.FromSeconds(1.5));
            // Unlike the lookups above, these keys are read without the SITUACAO filter.
            ViewBag.Telefone = db.CONFIG.Where(c => c.CHAVE == "telefone").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.Endereco = db.CONFIG.Where(c => c.CHAVE == "site-endereco").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.HorarioAtendimento = db.CONFIG.Where(c => c.CHAVE == "horario-atendimento").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorFundoMenu = db.CONFIG.Where(c => c.CHAVE == "corfundomenu").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorPrincipal = db.CONFIG.Where(c => c.CHAVE == "corprincipal").Select(o => o.VALOR).FirstOrDefault();
        }

        // GET: /Usuario/
        public ActionResult Index()
        {
            // TempData survives only the redirect from the POST actions; SUCESSO wins when both
            // keys are set.
            if (TempData["SUCESSO"] != null)
            {
                ViewData["SUCESSO"] = TempData["SUCESSO"];
            }
            else if (TempData["ERRO"] != null)
            {
                ViewData["ERRO"] = TempData["ERRO"];
            }

            // Records with SITUACAO false (see Desativar) are left out, so disabled users
            // disappear from the list.
            var lista = db.USUARIO.Where(o => o.SITUACAO).OrderBy(o => o.NOME).ToList();

            return View(lista);
        }


        // GET: /Usuario/Create
        public ActionResult Create()
        {
            List<SelectListItem> listaAtivo = new List<SelectListItem>();
            // Values "1" and "0" are the strings the Edit POST converts back to a boolean through
            // Convert.ToInt32.
            listaAtivo.Add(new SelectListItem() { Text = "Sim", Value = "1", Selected = true });
            listaAtivo.Add(new SelectListItem() { Text = "Não", Value = "0", Selected = false });
            ViewData["ListaAtivo"] = listaAtivo;


            List<SelectListItem> permissao = new List<SelectListItem>();
            // Every PERMISSAO row becomes an option, with TIPO shown and the ID posted back as
            // txtPermissao.
            var listapermissao = db.PERMISSAO.ToList();
            foreach (var item in listapermissao)
            {
                SelectListItem ob = new SelectListItem();
                ob.Selected = false;
                ob.Text = item.TIPO;
                ob.Value = item.ID.ToString();
                permissao.Add(ob);
            }
            ViewData["ListaPermissao"] = permissao.ToList();

            return View();

        }

        //
        // POST: 
        [HttpPost]
        [ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Create(FormCollection form)
        {
            try
            {
                using (var ts = new TransactionScope())
                {
                    var objUsuario = new USUARIO();
                    objUsuario.NOME = form["txtNome"];
                    objUsuario.EMAIL = form["txtEmail"];
                    objUsuario.LOGIN = form["txtLogin"];
                    // int.Parse throws on a missing or non-numeric value; the catch below turns
                    // that into the ERRO message.
                    objUsuario.PERMISSAO_ID = int.Parse(form["txtPermissao"]);
                    objUsuario.SENHA = Criptografia.CriptografarMD5(form["txtSenha"]);
                    // A new account always starts enabled and in use, whatever the form sends.
                    objUsuario.ATIVO = true;
                    objUsuario.DATAINC = DateTime.Now;
                    objUsuario.SITUACAO = true;
                    db.USUARIO.Add(objUsuario);

                    // After this call Entity Framework fills objUsuario.ID with the key generated
                    // by the store, which the log line below reads.
                    db.SaveChanges();

                    // Without Complete, disposing the scope rolls back the insert; any exception
                    // thrown before this point therefore leaves no row.
                    ts.Complete();

                    Functions.SaveLogInfo(string.Format("{0}({1}) CREATE USER ({2} {3})",
                       ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, objUsuario.ID, objUsuario.NOME));
                }

                TempData["SUCESSO"] = ResourceMessage.MensagemSucessoCreate;

                return RedirectToAction("Index");
            }

            catch (Exception ex)
            {
                // Frame 0 is this method, so the log records the controller's full type name and
                // the action name, followed by the innermost exception message from
                // GetBaseException.
                StackTrace methodStack = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3} - {4}",
                  ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID,
                  methodStack.GetFrame(0).GetMethod().ReflectedType.FullName,
                  methodStack.GetFrame(0).GetMethod().Name, ex.GetBaseException().Message));

                TempData["ERRO"] = ResourceMessage.MensagemErroCreate;

                return RedirectToAction("Index");
            }
        }

        //
        // GET: /Usuario/Edit/5

        public ActionResult Edit(int id)
        {
            // An unknown id leaves objUsuario null; the view is then returned without any of the
            // ViewData below.
            var objUsuario = db.USUARIO.Where(o => o.ID == id).FirstOrDefault();


            if (objUsuario != null)
            {
                ViewData["txtNome"] = objUsuario.NOME;
                ViewData["txtEmail"] = objUsuario.EMAIL;
                ViewData["txtLogin"] = objUsuario.LOGIN;
                // The password is never sent back; a blank field tells the Edit POST to keep the
                // stored value.
                ViewData["txtSenha"] = "";


                List<SelectListItem> listaAtivo = new List<SelectListItem>();
                listaAtivo.Add(new SelectListItem() { Text = "Sim", Value = "1", Selected = false });
                listaAtivo.Add(new SelectListItem() { Text = "Não", Value = "0", Selected = false });
                if (objUsuario != null)
                {
                    foreach (var item in listaAtivo)
                    {
                        // Maps "1" to true and "0" to false and selects the option that matches
                        // ATIVO, e.g. ATIVO false selects "Não".
                        if (Convert.ToBoolean(int.Parse(item.Value)) == objUsuario.ATIVO)
                        {
                            item.Selected = true;
                        }
                    }
                }
                ViewData["ListaAtivo"] = listaAtivo;

                List<SelectListItem> permissao = new List<SelectListItem>();
                var listapermissao = db.PERMISSAO.ToList();
                foreach (var item in listapermissao)
                {
                    SelectListItem ob = new SelectListItem();
                    // Preselects only the permission currently assigned to the user.
                    if (item.ID == objUsuario.PERMISSAO_ID)
                    {
                        ob.Selected = true;
                    }
                    else
                    {
                        ob.Selected = false;
                    }

                    ob.Text = item.TIPO;
                    ob.Value = item.ID.ToString();
                    permissao.Add(ob);
                }
                ViewData["ListaPermissao"] = permissao.ToList();
            }

            return View();
        }
        //
        // POST: 
        [HttpPost]
        [ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Edit(int id, FormCollection form)
        {
            try
            {
                // This action uses no TransactionScope; the single SaveChanges call is its only
                // write.
                var objUsuario = db.USUARIO.Where(o => o.ID == id).FirstOrDefault();

                if (objUsuario != null)
                {
                    objUsuario.NOME = form["txtNome"];
                    objUsuario.EMAIL = form["txtEmail"];
                    objUsuario.LOGIN = form["txtLogin"];
                    objUsuario.DATAALT = DateTime.Now;
                    // Records which session user made the change, alongside the DATAALT timestamp.
                    objUsuario.USERALT = ((USUARIO)Session["USUARIO"]).ID;
                    objUsuario.PERMISSAO_ID = int.Parse(form["txtPermissao"]);

                    //se o campo de senha estiver vazio não atualiza
                    if (form["txtSenha"] != null && form["txtSenha"] != "")
                    {
                        objUsuario.SENHA = Criptografia.CriptografarMD5(form["txtSenha"]);
                    }
                    // "1" becomes true, "0" becomes false, any other integer becomes true; a
                    // missing field gives Convert.ToInt32(null) = 0, so false.
                    objUsuario.ATIVO = Convert.ToBoolean(Convert.ToInt32(form["txtAtivo"]));

                    db.SaveChanges();
                }

                Functions.SaveLogInfo(string.Format("{0}({1}) EDIT USER ({2} {3})",
                   ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, objUsuario.ID, objUsuario.NOME));

                TempData["SUCESSO"] = ResourceMessage.MensagemSucessoEdit;

                return RedirectToAction("Index");
            }

            catch
            {
                // This catch takes no exception variable, so unlike Create the log carries no
                // error message.
                StackTrace methodStack = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}",
                ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID,
                methodStack.GetFrame(0).GetMethod().ReflectedType.FullName,
                methodStack.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = ResourceMessage.MensagemErroEdit;

                return RedirectToAction("Index");
            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Desativar(int id)
        {
            try
            {
                // The read, the update and Complete run inside one scope, so the update only
                // commits if Complete is reached.
                using (var ts = new TransactionScope())
                {
                    var objUsuario = db.USUARIO.Where(o => o.ID == id).FirstOrDefault();

                    objUsuario.DATAALT = DateTime.Now;
                    objUsuario.USERALT = ((USUARIO)Session["USUARIO"]).ID;
                    if (objUsuario != null)
                    {
                        // Soft delete: the row stays, but SITUACAO false hides it from Index and
                        // ATIVO false marks the account disabled.
                        objUsuario.SITUACAO = false;
                        objUsuario.ATIVO = false;
                        db.SaveChanges();
                    }

                    ts.Complete();

                    Functions.SaveLogInfo(string.Format("{0}({1}) DISABLED USER ({2} {3})",
                      ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, objUsuario.ID, objUsuario.NOME));
                }

                TempData["SUCESSO"] = "Desativado com Sucesso!";

                return RedirectToAction("Index");
            }
            catch
            {
                StackTrace methodStack = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}",
                    ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID,
                    methodStack.GetFrame(0).GetMethod().ReflectedType.FullName,
                    methodStack.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = ResourceMessage.MensagemErroEdit;

                return RedirectToAction("Index");

            }
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Ativar(int id)
        {
            try
            {
                using (var ts = new TransactionScope())
                {
                    var objUsuario = db.USUARIO.Where(o => o.ID == id).FirstOrDefault();

                    objUsuario.DATAALT = DateTime.Now;
                    objUsuario.USERALT = ((USUARIO)Session["USUARIO"]).ID;
                    if (objUsuario != null)
                    {
                        // Reverses Desativar by setting both flags back to true, which brings the
                        // user back into the Index list.
                        objUsuario.SITUACAO = true;
                        objUsuario.ATIVO = true;
                        db.SaveChanges();
                    }

                    ts.Complete();

                    Functions.SaveLogInfo(string.Format("{0}({1}) ENABLE USER ({2} {3})",
                      ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID, objUsuario.ID, objUsuario.NOME));
                }

                TempData["SUCESSO"] = "Ativado com Sucesso!";

                return RedirectToAction("Index");
            }
            catch
            {
                StackTrace methodStack = new StackTrace();
                Functions.SaveLogError(string.Format("{0}({1}) - {2} - {3}",
                    ((USUARIO)Session["USUARIO"]).LOGIN, ((USUARIO)Session["USUARIO"]).ID,
                    methodStack.GetFrame(0).GetMethod().ReflectedType.FullName,
                    methodStack.GetFrame(0).GetMethod().Name));

                TempData["ERRO"] = ResourceMessage.MensagemErroEdit;

                return RedirectToAction("Index");

            }
        }

        /// <summary>
        /// Scans every entry and compares it as a string with moduloId.ToString(), e.g. ["3","7"]
        /// with 7 gives true; an empty array gives false, and a null array throws.
        /// </summary>
        private bool VerificaModuloSelecionado(string[] arraySelecionados, int moduloId)
        {
            bool existe = false;
            foreach (var s in arraySelecionados)
            {
                if (s.Equals(moduloId.ToString()))
                {
                    existe = true;
                }
            }

            return existe;
        }

        /// <summary>
        /// Disposes the context from the field before the base controller cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }

    }



}
