namespace FormPlugin_Dermatology
{
    public partial class ViewDocumentHeader
    {
        protected global::System.Web.UI.WebControls.Label lblPatientName;

        protected global::System.Web.UI.WebControls.Label lblPatientVisibleID;

        protected global::System.Web.UI.WebControls.Label lblPatientDOB;

        protected global::System.Web.UI.WebControls.Panel pnlAuthor;

        protected global::FormPlugin_Dermatology.ContactInfoUserControl ContactInfo;
    }
}
