// Stand-in for AjaxControlToolkit's ModalPopupExtender: a click on the target control shows the popup
// panel, a click on the cancel control hides it again, through a small script.
namespace AjaxControlToolkit
{
    using System.Web.UI;

    public class ModalPopupExtender : Control
    {
        public string TargetControlID { get; set; }

        public string PopupControlID { get; set; }

        public string CancelControlID { get; set; }

        /// <summary>
        /// Writes the script that wires the three controls; it must stand after them in the markup.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<script type=\"text/javascript\">(function(){{var p=document.getElementById('{0}')," +
                "t=document.getElementById('{1}'),c=document.getElementById('{2}');" +
                "if(t)t.onclick=function(){{p.style.display='block';return false;}};" +
                "if(c)c.onclick=function(){{p.style.display='none';return false;}};}})();</script>",
                ClientIDOf(PopupControlID), ClientIDOf(TargetControlID), ClientIDOf(CancelControlID));
        }

        string ClientIDOf(string id)
        {
            return NamingContainer.FindControl(id).ClientID;
        }
    }
}
