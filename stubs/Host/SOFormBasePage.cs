// Stand-in for the host's base classes of plug-in forms and controls: the signed-in user from the
// AuthToken, the request handling that opens or starts a form, the form's ids kept in view state, and
// the messages to the host's frame around the form.
namespace SecondOpinion
{
    using System;
    using System.Linq;
    using System.Web.UI;
    using SecondOpinion.RESTApi.v1;

    /// <summary>
    /// What a new form is started under.
    /// </summary>
    public enum IDType
    {
        Referral
    }

    public abstract class SOFormBasePage : Page
    {
        User _CurrentUser;

        #region Properties

        public ISecondOpinionBus Bus { get { return SecondOpinionBus.Instance; } }

        /// <summary>
        /// The host's version, added to script addresses so browsers fetch them anew after an update.
        /// </summary>
        public string Version { get { return typeof(SOFormBasePage).Assembly.GetName().Version.ToString(); } }

        /// <summary>
        /// The user whose AuthToken the request carries; null when there is none or it is unknown.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                if (_CurrentUser == null)
                {
                    using (var uow = new UnitOfWorkScope()) _CurrentUser = CRAM.Auth(Request["AuthToken"], uow);
                }
                return _CurrentUser;
            }
        }

        public int CurrentUserID { get { return CurrentUser == null ? 0 : CurrentUser.UserID; } }

        public int DocumentID { get { return (int?)ViewState["DocumentID"] ?? 0; } set { ViewState["DocumentID"] = value; } }

        public int PatientID { get { return (int?)ViewState["PatientID"] ?? 0; } set { ViewState["PatientID"] = value; } }

        public int ReferralID { get { return (int?)ViewState["ReferralID"] ?? 0; } set { ViewState["ReferralID"] = value; } }

        public bool InEditMode { get { return (bool?)ViewState["InEditMode"] ?? false; } set { ViewState["InEditMode"] = value; } }

        /// <summary>
        /// The referral that the form belongs to.
        /// </summary>
        public Referral Referral
        {
            get
            {
                using (var uow = new UnitOfWorkScope()) return uow.DbContext.Referrals.FirstOrDefault(r => r.ReferralID == ReferralID);
            }
        }

        #endregion

        #region Request handling

        protected abstract void CreateObject(IDType parentIDType, int parentID);

        protected abstract void OpenObject(int objectID);

        /// <summary>
        /// On the first request opens the document named by ObjectID, or else starts a new form under
        /// ParentIDType and ParentID; a postback is left to the form's handlers.
        /// </summary>
        protected void ProcessRequest()
        {
            if (IsPostBack) return;
            if (Request["ObjectID"] != null)
            {
                OpenObject(int.Parse(Request["ObjectID"]));
            }
            else
            {
                CreateObject((IDType)Enum.Parse(typeof(IDType), Request["ParentIDType"], true), int.Parse(Request["ParentID"]));
            }
        }

        /// <summary>
        /// Wired by name once the page has loaded; forms override it to finish their controls.
        /// </summary>
        protected virtual void Page_LoadComplete(object sender, EventArgs e)
        {
        }

        #endregion

        #region Documents

        protected void StartNewDocument(IDType parentIDType, int parentID)
        {
            ReferralID = parentID;
            PatientID = Referral.Patient.PatientID;
            InEditMode = true;
        }

        protected void LoadExistingDocument(int documentID)
        {
            using (var uow = new UnitOfWorkScope())
            {
                Document document = uow.DbContext.Documents.First(d => d.DocumentID == documentID);
                DocumentID = document.DocumentID;
                ReferralID = document.Referral.ReferralID;
                PatientID = document.Patient.PatientID;
            }
            InEditMode = false;
        }

        /// <summary>
        /// A new document of the given type under the form's referral, by the current user, added to
        /// the scope; it is stored when the scope saves.
        /// </summary>
        protected Document CreateDocument(UnitOfWorkScope scope, string documentTypeGUID, string fileName, string description)
        {
            Document document = scope.DbContext.Create<Document>();
            document.DocumentType = scope.DbContext.DocumentTypes.FirstOrDefault(t => t.GUID == documentTypeGUID);
            document.FileName = fileName;
            document.Description = description;
            document.Referral = scope.DbContext.Referrals.First(r => r.ReferralID == ReferralID);
            document.Patient = document.Referral.Patient;
            document.Author = CurrentUser;
            scope.DbContext.Add(document);
            return document;
        }

        #endregion

        #region Messages to the host's frame

        protected void RaiseFormChangedForDocument()
        {
            RaiseForDocument("formChanged");
        }

        protected void RaiseFormCloseForDocument()
        {
            RaiseForDocument("close");
        }

        void RaiseForDocument(string message)
        {
            ClientScript.RegisterStartupScript(GetType(), "ObjHandler",
                "if (parent.ObjHandler) parent.ObjHandler." + message + "('Document', '" + DocumentID + "');", true);
        }

        #endregion
    }

    public class SOBaseUserControl : UserControl
    {
        public ISecondOpinionBus Bus { get { return SecondOpinionBus.Instance; } }
    }
}
