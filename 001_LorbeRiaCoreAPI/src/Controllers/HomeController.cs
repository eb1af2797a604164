/*
 * Serves the MVC home page, setting its title in ViewBag before rendering the default view.
 */
using System.Web.Mvc;

namespace LorbeRia.CoreAPI.Controllers
{
    public class HomeController : Controller
    {
        public ActionResult Index()
        {
            ViewBag.Title = "Home Page";

            return View();
        }
    }
}
