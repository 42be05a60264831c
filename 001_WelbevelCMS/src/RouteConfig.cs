using System.Web.Mvc;
using System.Web.Routing;

namespace Welbevel.CMS
{
    public class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // As URLs em minusculo que o codigo usa (LoginPage, AuthorizeUser, RoomController.Time)
            // levam os nomes de controller e action como estao escritos, para achar as views.
            routes.MapRoute("Login", "home", new { controller = "Home", action = "Index" });
            routes.MapRoute("Dashboard", "dashboard", new { controller = "Dashboard", action = "Index" });
            routes.MapRoute("RoomTime", "room/time/{id}", new { controller = "Room", action = "Time" });

            routes.MapRoute("Default", "{controller}/{action}/{id}", new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }
    }
}
