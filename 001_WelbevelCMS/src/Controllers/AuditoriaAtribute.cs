/*
 * Records one AUDITORIA row for each MVC action this filter decorates, before the action runs: a
 * new GUID id, the user name or "Anonymous", the client address, the raw URL and the server's
 * local time.
 */
using System;
using System.Web;
using System.Web.Mvc;
using Welbevel.CMS.Models;

namespace Welbevel.CMS.Controllers
{
    public class AuditoriaAtribute: ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var request = filterContext.HttpContext.Request;

            var auditoria = new AUDITORIA()
            {
                AUDITORIA_ID = Guid.NewGuid().ToString(),
                USUARIO_ACESSO = request.IsAuthenticated 
                    ? filterContext.HttpContext.User.Identity.Name 
                    : "Anonymous",
                IP = request.ServerVariables["HTTP_X_FORWARDED_FOR"] 
                    ?? request.UserHostAddress,
                AREA_ACESSO = request.RawUrl, 
                DATA = DateTime.Now
            };

            using (var context = new BancoEntities())
            {
                context.AUDITORIA.Add(auditoria);
                // The row is saved before the action runs, so a database error here throws and the
                // action never executes.
                context.SaveChanges();
            }
            
            base.OnActionExecuting(filterContext);
        }
    }
}
