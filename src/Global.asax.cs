using SecondOpinion;
using System;
using System.Web;
using System.Web.Http;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;

namespace FormPlugin_Dermatology
{
    /// <summary>
    /// Application_Start registers the Web API route; the other handlers are empty and do no setup
    /// or cleanup.
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        private void Application_Start(object sender, EventArgs e)
        {
            RouteTable.Routes.MapHttpRoute("DefaultApi", "api/{controller}");
        }

        void Application_End(object sender, EventArgs e)
        {
        }

        void Application_Error(object sender, EventArgs e)
        {
        }

        void Session_Start(object sender, EventArgs e)
        {
        }

        void Session_End(object sender, EventArgs e)
        {
        }
    }
}
