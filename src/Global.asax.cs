using SecondOpinion;
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace FormPlugin_Dermatology
{
    /// <summary>
    /// Every application and session handler is empty, so none of them does setup or cleanup.
    /// </summary>
    public class Global : System.Web.HttpApplication
    {
        private void Application_Start(object sender, EventArgs e)
        {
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
