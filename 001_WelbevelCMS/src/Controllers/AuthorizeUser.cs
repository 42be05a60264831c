/*
 * Gates actions in order: unauthenticated requests go to LoginPage, requests with no USUARIO in
 * session also go to LoginPage, and when Modulo is set the session user's PERMISSAO needs a
 * USUARIO_MODULO row for that module with PERMITIR true, otherwise the request goes to
 * ~/dashboard.
 */
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Welbevel.CMS.Controllers
{
    public class AuthorizeUser : AuthorizeAttribute
    {
        public string LoginPage { get; set; }
        public string Modulo { get; set; }
        public override void OnAuthorization(AuthorizationContext filterContext)
        {
            
            if (!filterContext.HttpContext.User.Identity.IsAuthenticated)
            {
                filterContext.Result = new RedirectResult(LoginPage);
                return;
            }

            if (HttpContext.Current.Session["USUARIO"] != null)
            {

                // FirstOrDefault gives null when no row matches: with Modulo "X" and no X row, the
                // result is null and the user is sent to the dashboard.
                var permissao = ((Models.USUARIO)System.Web.HttpContext.Current.Session["USUARIO"]).PERMISSAO.USUARIO_MODULO.Where(o => o.MODULO.VALOR == this.Modulo).Select(o => o.PERMITIR).FirstOrDefault();

                if (Modulo != null)
                    if ((permissao == null || permissao == false))
                    {
                        filterContext.Result = new RedirectResult("~/dashboard");
                        return;
                    }

                // The base AuthorizeAttribute checks, such as any Roles or Users set on the
                // attribute, run only after the module check passes.
                base.OnAuthorization(filterContext);
            }
            else
            {
                filterContext.Result = new RedirectResult(LoginPage);
            }
        }
    }
}
