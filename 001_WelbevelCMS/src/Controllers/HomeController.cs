using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using Welbevel.CMS.Models;
using Welbevel.CMS.Models.Dto;
using Welbevel.Util;

namespace Welbevel.CMS.Controllers
{
    /// <summary>
    /// Sign-in page (~/home, the LoginPage of every controller) and sign-out.
    /// </summary>
    [AuditoriaAtribute]
    public class HomeController : Controller
    {
        private BancoEntities db = new BancoEntities();

        // GET: /home
        [HttpGet]
        public ActionResult Index()
        {
            return View(new LoginModel());
        }

        // POST: /home
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Index(LoginModel model)
        {
            if (!ModelState.IsValid)
                return View(model);

            string senha = Criptografia.CriptografarMD5(model.Senha);
            var usuario = db.USUARIO.Where(o => o.LOGIN == model.Login && o.SENHA == senha && o.ATIVO == true && o.SITUACAO).FirstOrDefault();
            if (usuario == null)
            {
                ModelState.AddModelError("", "Login ou senha inválidos");
                return View(model);
            }

            // Perfil, permissoes e modulos carregados agora: AuthorizeUser os le da sessao nas
            // proximas requisicoes, quando este contexto ja nao existe.
            usuario.PERMISSAO.USUARIO_MODULO.Select(o => o.MODULO).ToList();

            FormsAuthentication.SetAuthCookie(usuario.LOGIN, model.Lembrar);
            Session["USUARIO"] = usuario;

            return Redirect("~/dashboard");
        }

        // GET: /Home/Sair
        public ActionResult Sair()
        {
            FormsAuthentication.SignOut();
            Session.Abandon();

            return Redirect("~/home");
        }

        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
