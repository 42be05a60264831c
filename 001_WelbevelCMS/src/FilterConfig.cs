/*
 * Adds HandleErrorAttribute to the global MVC filters so that unhandled action exceptions can
 * render an error view.
 */
using System.Web;
using System.Web.Mvc;

namespace Welbevel.CMS
{
    public class FilterConfig
    {
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            filters.Add(new HandleErrorAttribute());
        }
    }
}
