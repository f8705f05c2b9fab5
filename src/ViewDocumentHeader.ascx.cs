using System;
using System.Linq;
using System.Web;
using SecondOpinion;

namespace FormPlugin_Dermatology
{
    /// <summary>
    /// Header above the form: the patient, and once the form is saved, its author with contact info.
    /// </summary>
    public partial class ViewDocumentHeader : SOBaseUserControl
    {
        public void LoadPatient(Patient patient)
        {
            lblPatientName.Text = HttpUtility.HtmlEncode(patient.FirstName + " " + patient.LastName);
            lblPatientVisibleID.Text = HttpUtility.HtmlEncode(patient.VisibleID);
            lblPatientDOB.Text = patient.DateOfBirth.ToString("d MMM yyyy");
        }

        public void LoadDocument(int documentID)
        {
            using (var scope = new SecondOpinion.UnitOfWorkScope())
            {
                Document document = scope.DbContext.Documents.FirstOrDefault(d => d.DocumentID == documentID);
                // An unknown ID leaves the header unchanged.
                if (document == null) return;
                LoadPatient(document.Patient);
                pnlAuthor.Visible = true;
                ContactInfo.LoadUserInfo(document.Author.UserID);
            }
        }
    }
}
