// Stand-in for the FormInput library: a field control that holds one question's inputs, and the
// manager that registers a page's fields with the browser.
namespace MediaFuture.Web.FormInput
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    #region FormInputField

    /// <summary>
    /// Container around the inputs of one question, shown under its label.
    /// </summary>
    public class FormInputField : Panel
    {
        public string Label { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<label>" + System.Web.HttpUtility.HtmlEncode(Label) + "</label>");
            base.RenderContents(writer);
        }
    }

    #endregion

    #region FormInputManager

    public class FormInputManager
    {
        Page _Page;

        public static FormInputManager InitInstance(Page page)
        {
            return new FormInputManager { _Page = page };
        }

        /// <summary>
        /// Collects the page's visible fields and hands their client ids to the page's scripts as
        /// the array formInputFields.
        /// </summary>
        public void AddAndRegisterFormInputControls()
        {
            var fields = new List<FormInputField>();
            Collect(_Page, fields);
            _Page.ClientScript.RegisterArrayDeclaration("formInputFields",
                string.Join(",", fields.Select(f => "'" + f.ClientID + "'")));
        }

        static void Collect(Control parent, List<FormInputField> fields)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is FormInputField && c.Visible) fields.Add((FormInputField)c);
                Collect(c, fields);
            }
        }
    }

    #endregion
}
