/*
 * Master page code-behind whose Page_Load is empty, so loading runs no custom logic.
 */
namespace FormPlugin_Dermatology
{
    using System;
    using System.Web;
    using System.Web.UI;

    public partial class SiteMaster : MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
