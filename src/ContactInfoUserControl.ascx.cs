/*
 * Shows one user's contact details: full name, email, and bound lists of phone numbers and
 * addresses. A caller either passes a User directly or passes an ID, which is looked up through
 * Bus.Dal. Nothing changes when no user is found. Any "webview" value in the request hides the
 * contact link.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SecondOpinion;

namespace FormPlugin_Dermatology
{
    public partial class ContactInfoUserControl : SOBaseUserControl
    {
        public int UserID
        {
            // Gives 0 when ViewState holds nothing, so 0 stands for "not set".
            get { return ViewState["UserID"] != null ? Convert.ToInt32(ViewState["UserID"]) : 0; }
            set { ViewState["UserID"] = value; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["webview"] != null)
            {
                lnkContactInfo.Visible = false;
            }
        }
        public void LoadUserInfo(int userID)
        {
            User mu = Bus.Dal.GetUserByUserID(userID);
            // A failed lookup leaves the labels and lists exactly as they were, with no error
            // raised.
            if (mu != null) LoadUserInfo(mu);
        }
        public void LoadUserInfo(User user)
        {
            lblEmail.Text = user.Email;
            // A null first name becomes an empty string here, so only the last name shows, after a
            // leading space.
            lblUserName.Text = user.FirstName + " " + user.LastName;
            lstvPhoneNumbers.DataSource = user.PhoneNumbers;
            lstvPhoneNumbers.DataBind();
            lstvAddresses.DataSource = user.Addresses;
            lstvAddresses.DataBind();
        }
    }
}
