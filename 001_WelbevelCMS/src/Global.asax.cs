using System.Web.Mvc;
using System.Web.Routing;
using Welbevel.CMS.Jobs;

namespace Welbevel.CMS
{
    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            FilterConfig.RegisterGlobalFilters(GlobalFilters.Filters);
            RouteConfig.RegisterRoutes(RouteTable.Routes);

            // Jobs do Quartz: envio dos e-mails da fila e importacao das leituras dos sensores.
            IEnviaEmail.Start();
            IGetDataApi.Start();
        }
    }
}
