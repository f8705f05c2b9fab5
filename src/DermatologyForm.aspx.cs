/*
 * Shows and edits a dermatology referral form, stored as a plugin Dermatology row linked by
 * DocumentID to a platform Document. Page_Load lets through signed-in users and requests carrying
 * "webview"; anyone else triggers plugin registration and is sent to the sign-in page. Document,
 * Referral and Patient data come from SecondOpinion.UnitOfWorkScope, while Dermatology rows come
 * from the unqualified UnitOfWorkScope, whose DbContext exposes Dermatologys. Opening, editing,
 * cancelling and submitting each reload the record and the referral's Body, then call LoadControls
 * and UpdateControls, with InEditMode choosing the read panel or the edit panel. Submitting copies
 * the controls into the entity through UpdateDermatology and writes an audit entry.
 */
using System;
using System.Web.UI;
using SecondOpinion;
using System.IO;
using System.Linq;
using System.Data.Entity;
using System.Web.Http;
using MediaFuture.Web.FormInput;

using System.Collections.Generic;

namespace FormPlugin_Dermatology
{
    public partial class DermatologyForm : SOFormBasePage
    {
        /// <summary>
        /// Created only on the allowed branch of Page_Load and used by Page_LoadComplete. The
        /// redirect branch ends the response, so LoadComplete does not reach a null manager on that
        /// path.
        /// </summary>
        FormInputManager _FormInputManager;
        /// <summary>
        /// Access is allowed when CurrentUserID is positive or the request carries any "webview"
        /// value. The order of steps matters: scripts and the input manager come first, then the
        /// database initializer, then ProcessRequest, and last the webview hiding, so that hiding
        /// overrides any visibility set while the record loads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (CurrentUserID > 0 || Request["webview"] != null)
            {
                // Appending Version to the script URL makes browsers fetch a new copy whenever
                // Version changes, instead of reusing a cached older script.
                ScriptManager1.Scripts.Add(new ScriptReference(ResolveUrl("~/scripts/common.js?v=" + Version)));
                ScriptManager1.Scripts.Add(new ScriptReference(ResolveUrl("~/scripts/soform.js?v=" + Version)));
                _FormInputManager = FormInputManager.InitInstance(this);
                // Registered before ProcessRequest, so the initializer is already set when the
                // Dermatology context is first used in this request.
                setDBInitializer();
                ProcessRequest();
                // The return value is discarded; the call is made only to hide the navigation
                // buttons and the header. It runs after ProcessRequest so that LoadControls, which
                // can show btnOpen and btnNavigate, does not undo the hiding.
                isWebView();
            }
            else
            {
                // Registration runs on every request that is not allowed in. It checks for
                // existing rows first, so calling it again adds nothing new. Response.Redirect
                // then ends the response.
                installPlugin();
                this.Page.Response.Redirect(this.Page.ResolveUrl("~/signin.aspx"));
            }
        }

        /// <summary>
        /// The Request indexer searches the query string, form, cookies and server variables, so a
        /// "webview" key in any of them counts. OpenObject also uses the result to label the audit
        /// source "RESTApi" instead of "Form".
        /// </summary>
        private bool isWebView()
        {
            if (Request["webview"] != null)
            {
                btnEdit.Visible = false;
                btnNavigate.Visible = false;
                btnOpen.Visible = false;
                ViewDocumentHeader.Visible = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Deletes in two stages: first the Dermatology row in the plugin context, then the
        /// Document and its comments in the platform context. Returns true only when the Document
        /// existed. The plugin row is removed and saved before the Document lookup, whatever that
        /// lookup finds.
        /// </summary>
        public bool delete(int id)
        {
            using (UnitOfWorkScope newScope = new UnitOfWorkScope())
            {

                    // SingleOrDefault throws if more than one Dermatology row has this DocumentID.
                    newScope.DbContext.Remove(newScope.DbContext.Dermatologys.SingleOrDefault(d => d.DocumentID == id));
                    newScope.SaveChanges();
            }
            using (SecondOpinion.UnitOfWorkScope newScope = new SecondOpinion.UnitOfWorkScope())
            {
                Document exits = newScope.DbContext.Documents.Where(d => d.DocumentID == id).FirstOrDefault();
                if (exits != null)
                {
                    // The comments are copied with ToList so that removing them does not change
                    // the navigation collection while the loop is enumerating it.
                    List<Comment> cmmts = exits.Comments.ToList();
                    foreach (Comment c in cmmts)
                    {
                        newScope.DbContext.Remove(c);
                    }
                    
                    // The document is removed after its comments, so no comment is left pointing
                    // at a deleted document when the changes are saved.
                    newScope.DbContext.Remove(exits);
                    newScope.SaveChanges();
                    return true;
                }
            }
            return false;
        }

        protected override void Page_LoadComplete(object sender, EventArgs e)
        {
            // The form input controls are registered before the base LoadComplete runs.
            _FormInputManager.AddAndRegisterFormInputControls();
            base.Page_LoadComplete(sender, e);
        }
        /// <summary>
        /// Starts a new, unsaved document under the given parent and shows the patient from
        /// Referral in the header. This method's own code saves nothing. btnSubmit_Click creates
        /// the stored Document later, while DocumentID is still zero or less.
        /// </summary>
        protected override void CreateObject(IDType parentIDType, int parentID)
        {
            using (SecondOpinion.UnitOfWorkScope newScope = new SecondOpinion.UnitOfWorkScope())
            {
                base.StartNewDocument(parentIDType, parentID);
                this.ViewDocumentHeader.LoadPatient(Referral.Patient);
                UpdateControls();
                btnOpen.Visible = false;
                btnNavigate.Visible = false;
                // Defaults are applied after UpdateControls, so the edit panel opens with these
                // choices already checked.
                setDefaults();
            }
        }
        /// <summary>
        /// Preselects one option in four radio groups, so a new form submits these values unless
        /// the user changes them. The HAART, absence-of-service and consent groups start unchecked.
        /// UpdateDermatology leaves those properties unset until a choice is made.
        /// </summary>
        private void setDefaults()
        {
            rbFormTypeNew.Checked = true;
            rbPregStatusNo.Checked = true;
            rbHIVUnk.Checked = true;
            rbHistOfTBNo.Checked = true;
        }
        /// <summary>
        /// Loads an existing document and its Dermatology row, writes an "Open" audit entry, then
        /// fills the controls. Site, patient and referral values are copied into locals while the
        /// platform scope is open, because the audit call below uses them after the scope has been
        /// disposed.
        /// </summary>
        protected override void OpenObject(int objectID)
        {
            Document document = null;
            string referralID = "";
            int sitID;
            string sitName;
            string patVisID;
            string referalVisID;
            using (var newScope = new SecondOpinion.UnitOfWorkScope())
            {
                // LoadExistingDocument runs before DocumentID is read on the next lines.
                base.LoadExistingDocument(objectID);
                this.ViewDocumentHeader.LoadDocument(DocumentID);
                document = newScope.DbContext.Documents.ToList().Where(d => d.DocumentID == DocumentID).FirstOrDefault();
                DocumentID = document.DocumentID;
                referralID = document.Referral.ReferralID.ToString();
                sitID = document.Patient.Site.SiteID;
                sitName = document.Patient.Site.Name;
                PatientID = document.Patient.PatientID;
                patVisID = document.Patient.VisibleID;
                ReferralID = document.Referral.ReferralID;
                referalVisID = document.Referral.SecondaryID;
                
            }
            Dermatology dermatology = null;
            using (var newScope = new UnitOfWorkScope())
            {
                // The Dermatology row is found through DocumentID, the key that installPlugin
                // registers as the link between the Document and Dermatology tables.
                dermatology = newScope.DbContext.Dermatologys.ToList().Where(d => d.DocumentID == DocumentID).FirstOrDefault();
            }
            string provDiag = "";
            using (var newScope = new SecondOpinion.UnitOfWorkScope())
            {
                // The referral ID goes through a string and back to an int. The lookup runs only
                // when the parse gives a positive number, and provDiag stays "" when no referral
                // is found.
                if (!string.IsNullOrEmpty(referralID))
                {
                    int intreferralID = 0;
                    int.TryParse(referralID, out intreferralID);
                    if (intreferralID > 0)
                    {
                        Referral referral = newScope.DbContext.Referrals.ToList().Where(r => r.ReferralID == intreferralID).FirstOrDefault();
                        if (referral != null)
                        {
                            provDiag = referral.Body; //note we are fetching diagnosis as a provisional diagnosis from the referral
                        }

                    }
                }
            }
            // ObjectID is the DermatologyID, not the DocumentID, so audit entries point to the
            // plugin row.
            Bus.AuditEntry(new AuditParams
            {
                Action = "Open",
                Source = isWebView() ? "RESTApi" : "Form",
                CUID = this.CurrentUserID,
                CUUsername = this.CurrentUser.UserName,
                SiteID = sitID,
                SiteName = sitName,
                PatientID = this.PatientID,
                PatientVisibleID = patVisID,
                ReferralID = ReferralID,
                ReferralVisibleID = referalVisID,
                ObjectType = "Plugin",
                ObjectID = dermatology.DermatologyID,
                ObjectAddtnl = "FormPlugin_Dermatology"
            });

            // referralID is passed so that LoadControls can wire or hide the referral buttons.
            LoadControls(dermatology, referralID, provDiag);
            UpdateControls();
        }

        /// <summary>
        /// Submit, cancel and the edit panel are shown only in edit mode. Edit and the read panel
        /// are shown only outside it.
        /// </summary>
        private void UpdateControls()
        {
            btnSubmit.Visible = base.InEditMode;
            if (InEditMode)
            {
                btnEdit.Visible = false;
            }
            else
            {
                btnEdit.Visible = true;
            }
            btnCancel.Visible = base.InEditMode;
            pnlRead.Visible = !base.InEditMode;
            pnlEdit.Visible = base.InEditMode;
        }
        /// <summary>
        /// Registers DermatologyDbInitializer for fpDermatologyDbContext. Entity Framework runs a
        /// registered initializer the first time that context type is used.
        /// </summary>
        public void setDBInitializer()
        {
            using (UnitOfWorkScope newUnitOfWorkScope = new UnitOfWorkScope())
            {
                Database.SetInitializer<fpDermatologyDbContext>(new DermatologyDbInitializer());
            }
        }
        /// <summary>
        /// Registers the plugin in three steps: the PAssembly with its Document-to-Dermatology
        /// relationship, the DocumentType with a fixed GUID, and a "Dermatology" Specialty. Each
        /// step first looks for an existing row, so repeated calls leave the tables as they are.
        /// When the assembly already exists, the new DocumentType points to that existing row.
        /// </summary>
        public void installPlugin()
        {
            using (SecondOpinion.UnitOfWorkScope scope = new SecondOpinion.UnitOfWorkScope())
            {
                PAssembly assem = scope.DbContext.PAssemblys.FirstOrDefault(p => p.Namespece == "FormPlugin_Dermatology");
                if (assem == null)
                {
                    assem = new PAssembly();
                    assem.DLL = "FormPlugin-Dermatology.dll";
                    assem.Namespece = "FormPlugin_Dermatology";
                    assem.DbContextClass = "fpDermatologyDbContext";
                    assem.FormClass = "DermatologyForm";

                    // Declares the join used by this page: Document.DocumentID matches
                    // Dermatology.DocumentID.
                    assem.Relationships.Add(new PRelationship
                    {
                        Table1 = "Document",
                        Table1Field = "DocumentID",
                        Table2 = "Dermatology",
                        Table2Field = "DocumentID",
                    });

                    scope.DbContext.Add(assem);
                    scope.SaveChanges();
                }
                // This GUID literal must match the one that btnSubmit_Click passes to
                // CreateDocument, or new documents will not belong to the registered type.
                List<DocumentType> doct = scope.DbContext.DocumentTypes.ToList().Where(u => u.GUID == "f234a8c5-2cb1-4ea2-ba59-45a982a1f319").ToList();
                if (doct.Count <= 0)
                {
                    DocumentType type = new DocumentType
                    {
                        CreatedDt = DateTime.Now,
                        UpdatedDt = DateTime.Now,

                        isPlugin = true,
                        Name = "Dermatology Form",
                        GUID = "f234a8c5-2cb1-4ea2-ba59-45a982a1f319",
                        ViewPageName = "Plugins/Dermatology/DermatologyForm.aspx",
                        LargeIcon = "Dermatology-128.png",
                        ParentIDType = "Referral",
                        PAssembly = assem

                    };
                    scope.DbContext.Add(type);
                    scope.SaveChanges();

                    // The specialty check sits inside the new-type branch, so it runs only on the
                    // call that creates the DocumentType.
                    if (scope.DbContext.Specialties.ToList().SingleOrDefault(s => s.Name == "Dermatology") == null)
                    {
                        Specialty specialty = new Specialty
                        {
                            CreatedDt = DateTime.Now,
                            UpdatedDt = DateTime.Now,
                            Name = "Dermatology"
                        };
                        scope.DbContext.Add(specialty);
                        scope.SaveChanges();
                    }

                }

            }
        }
        /// <summary>
        /// InEditMode is set before the reload, so UpdateControls shows the edit panel already
        /// filled with the stored values.
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)
        {            
            string referralID = "";
            base.InEditMode = true;
            using (var newScope = new SecondOpinion.UnitOfWorkScope())
            {
                Document document = newScope.DbContext.Documents.ToList().Where(d => d.DocumentID == DocumentID).FirstOrDefault();
                referralID = document.Referral.ReferralID.ToString();
            }
            Dermatology dermatology = null;
            using (var newScope = new UnitOfWorkScope())
            {
                dermatology = newScope.DbContext.Dermatologys.ToList().Where(d => d.DocumentID == DocumentID).FirstOrDefault();
            }
            string provDiag = "";
            using (var newScope = new SecondOpinion.UnitOfWorkScope())
            {
                if (!string.IsNullOrEmpty(referralID))
                {
                    int intreferralID = 0;
                    int.TryParse(referralID, out intreferralID);
                    if (intreferralID > 0)
                    {
                        Referral referral = newScope.DbContext.Referrals.ToList().Where(r => r.ReferralID == intreferralID).FirstOrDefault();
                        if (referral != null)
                        {
                            provDiag = referral.Body; //note we are fetching diagnosis as a provisional diagnosis from the referral
                        }

                    }
                }
            }
            LoadControls(dermatology, referralID, provDiag);
            UpdateControls();
        }

        /// <summary>
        /// For a document that was never saved (DocumentID zero or less), the form is closed.
        /// Otherwise the stored values are loaded again, replacing any unsaved changes in the text
        /// boxes and radio buttons.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            string referralID = "";
            base.InEditMode = false;

            if (DocumentID <= 0)
            {
                base.RaiseFormCloseForDocument();
            }
            else
            {
                using (var newScope = new SecondOpinion.UnitOfWorkScope())
                {
                    Document document = newScope.DbContext.Documents.ToList().Where(d => d.DocumentID == DocumentID).FirstOrDefault();
                    referralID = document.Referral.ReferralID.ToString();
                }
                Dermatology dermatology = null;
                using (var newScope = new UnitOfWorkScope())
                {
                    dermatology = newScope.DbContext.Dermatologys.ToList().Where(d => d.DocumentID == DocumentID).FirstOrDefault();
                }
                string provDiag = "";
                using (var newScope = new SecondOpinion.UnitOfWorkScope())
                {
                    if (!string.IsNullOrEmpty(referralID))
                    {
                        int intreferralID = 0;
                        int.TryParse(referralID, out intreferralID);
                        if (intreferralID > 0)
                        {
                            Referral referral = newScope.DbContext.Referrals.ToList().Where(r => r.ReferralID == intreferralID).FirstOrDefault();
                            if (referral != null)
                            {
                                provDiag = referral.Body; //note we are fetching diagnosis as a provisional diagnosis from the referral
                            }

                        }
                    }
                }
                LoadControls(dermatology, referralID, provDiag);
            }
            UpdateControls();
        }

        /// <summary>
        /// Creates or updates the record, depending on whether DocumentID is set, then returns to
        /// read mode and raises the form-changed event.
        /// </summary>
        protected void btnSubmit_Click(object sender, EventArgs e)
        {

            // A DocumentID of zero or less means the form has never been saved.
            bool newObj = (DocumentID <= 0);
            Dermatology dermatology = null;
            Document document = null;
            string referralID = "";
            int sitID;
            string sitName;
            string patVisID;
            string referalVisID;
            #region newObj
            if (newObj)
            {
                using (var newScope = new SecondOpinion.UnitOfWorkScope())
                {
                    // SaveChanges runs before DocumentID is read, so the Dermatology row built
                    // next gets the key that was stored.
                    document = base.CreateDocument(newScope, "f234a8c5-2cb1-4ea2-ba59-45a982a1f319", string.Empty, null);
                    document.CreatedDt = document.UpdatedDt = DateTime.Now;
                    newScope.SaveChanges();

                    DocumentID = document.DocumentID;
                    referralID = document.Referral.ReferralID.ToString();
                    this.ViewDocumentHeader.LoadDocument(DocumentID);

                    sitID = document.Patient.Site.SiteID;
                    sitName = document.Patient.Site.Name;
                    this.PatientID = document.Patient.PatientID;
                    patVisID = document.Patient.VisibleID;
                    this.ReferralID = document.Referral.ReferralID;
                    referalVisID = document.Referral.SecondaryID;
                }

                using (var newScope = new UnitOfWorkScope())
                {
                    // UpdateDermatology sets DocumentID from the saved document before the row is
                    // added and saved.
                    dermatology = newScope.DbContext.Create<Dermatology>();
                    UpdateDermatology(dermatology, document);
                    newScope.DbContext.Add(dermatology);
                    newScope.SaveChanges();
                }

                // DermatologyID is read after SaveChanges, so the audit entry records the row's
                // stored key.
                Bus.AuditEntry(new AuditParams
                {
                    Action = "Create",
                    Source = "Form",
                    CUID = this.CurrentUserID,
                    CUUsername = this.CurrentUser.UserName,
                    SiteID = sitID,
                    SiteName = sitName,
                    PatientID = this.PatientID,
                    PatientVisibleID = patVisID,
                    ReferralID = ReferralID,
                    ReferralVisibleID = referalVisID,
                    ObjectType = "Plugin",
                    ObjectID = dermatology.DermatologyID,
                    ObjectAddtnl = "FormPlugin_Dermatology"
                });
            }
            #endregion

            #region edit
            else
            {


                using (var newScope = new SecondOpinion.UnitOfWorkScope())
                {
                    // Edit path: only UpdatedDt changes on the Document. The form fields live on
                    // the Dermatology row updated below.
                    document = newScope.DbContext.Documents.ToList().Where(d => d.DocumentID == DocumentID).FirstOrDefault();
                    DocumentID = document.DocumentID;
                    referralID = document.Referral.ReferralID.ToString();
                    document.UpdatedDt = DateTime.Now;
                    newScope.SaveChanges();
                    this.ViewDocumentHeader.LoadDocument(DocumentID);

                    sitID = document.Patient.Site.SiteID;
                    sitName = document.Patient.Site.Name;
                    this.PatientID = document.Patient.PatientID;
                    patVisID = document.Patient.VisibleID;
                    this.ReferralID = document.Referral.ReferralID;
                    referalVisID = document.Referral.SecondaryID;
                }

                using (var newScope = new UnitOfWorkScope())
                {
                    // The row is loaded and changed inside the same scope, so SaveChanges writes
                    // the values set by UpdateDermatology.
                    dermatology = newScope.DbContext.Dermatologys.ToList().Where(d => d.DocumentID == DocumentID).FirstOrDefault();
                    DocumentID = dermatology.DocumentID;

                    UpdateDermatology(dermatology, document);
                    newScope.SaveChanges();
                }

                Bus.AuditEntry(new AuditParams
                {
                    Action = "Update",
                    Source = "Form",
                    CUID = this.CurrentUserID,
                    CUUsername = this.CurrentUser.UserName,
                    SiteID = sitID,
                    SiteName = sitName,
                    PatientID = this.PatientID,
                    PatientVisibleID = patVisID,
                    ReferralID = ReferralID,
                    ReferralVisibleID = referalVisID,
                    ObjectType = "Plugin",
                    ObjectID = dermatology.DermatologyID,
                    ObjectAddtnl = "FormPlugin_Dermatology"
                });
            }
            #endregion

            // Read mode is set before LoadControls and UpdateControls, so the saved values appear
            // on the read panel.
            base.InEditMode = false;

            string provDiag = "";
            using (var newScope = new SecondOpinion.UnitOfWorkScope())
            {
                if (!string.IsNullOrEmpty(referralID))
                {
                    int intreferralID = 0;
                    int.TryParse(referralID, out intreferralID);
                    if (intreferralID > 0)
                    {
                        Referral referral = newScope.DbContext.Referrals.ToList().Where(r => r.ReferralID == intreferralID).FirstOrDefault();
                        if (referral != null)
                        {
                            provDiag = referral.Body; //note we are fetching diagnosis as a provisional diagnosis from the referral
                        }

                    }
                }
            }
            LoadControls(dermatology, referralID, provDiag);
            UpdateControls();
            // The form-changed event is raised only after both records are saved and the controls
            // are refreshed.
            base.RaiseFormChangedForDocument();
        }

        /// <summary>
        /// Fills both panels from one record. Radio choices are stored as the Text of the chosen
        /// button, so each stored value is compared with each button's Text to restore the check.
        /// Read-panel labels for free text are HTML-encoded, while the text boxes get the raw
        /// values.
        /// </summary>
        private void LoadControls(Dermatology dermatology, string referralID, string provDiag)
        {

            lblFormType.Text = dermatology.FormType;
            if (rbFormTypeNew.Text == dermatology.FormType) { rbFormTypeNew.Checked = true; }
            if (rbFormTypeFollowUp.Text == dermatology.FormType) { rbFormTypeFollowUp.Checked = true; }

            lblPregStatus.Text = dermatology.PregStatus;
            if (rbPregStatusNo.Text == lblPregStatus.Text) rbPregStatusNo.Checked = true;
            if (rbPregStatusYes.Text == lblPregStatus.Text) rbPregStatusYes.Checked = true;
            if (rbPregStatusNA.Text == lblPregStatus.Text) rbPregStatusNA.Checked = true;

            lblHIVStatus.Text = dermatology.HIVStatus;
            if (rbHIVPos.Text == lblHIVStatus.Text) rbHIVPos.Checked = true;
            if (rbHIVNeg.Text == lblHIVStatus.Text) rbHIVNeg.Checked = true;
            if (rbHIVUnk.Text == lblHIVStatus.Text) rbHIVUnk.Checked = true;

            lblOnHAART.Text = dermatology.OnHAART;
            if (rbHIVHAARTYes.Text == lblOnHAART.Text) rbHIVHAARTYes.Checked = true;
            if (rbHIVHAARTNo.Text == lblOnHAART.Text) rbHIVHAARTNo.Checked = true;

            lblHistOfTB.Text = dermatology.HistOfTB;
            
            // Compares with "yes" after ToLower, not with rbHistOfTBYes.Text. For example, stored
            // "Yes" with detail "treated" gives the label "Yes: treated". Any other value checks
            // No and clears the detail box.
            if (lblHistOfTB.Text.ToLower() == "yes")
            {
                lblHistOfTB.Text = lblHistOfTB.Text + ": " + Server.HtmlEncode(dermatology.HistOfTBIfYes);
                txtHistOfTB.Text = dermatology.HistOfTBIfYes;
                rbHistOfTBYes.Checked = true;
            }
            else
            {
                rbHistOfTBNo.Checked = true;
                txtHistOfTB.Text = "";
            }

            // The assignment inside the call gives back the assigned value, so the text box gets
            // the raw text and the label gets the same text HTML-encoded.
            lblSkinCondPresent.Text = Server.HtmlEncode(txtSkinCondition.Text = dermatology.SkinCondition);
            lblFamSameCondition.Text = Server.HtmlEncode(txtFamMemberCond.Text = dermatology.FamSameCondition);
            lblLocOfFirst.Text = Server.HtmlEncode(txtLocOfFirstArea.Text = dermatology.LocOfFirst);
            lblLocInvolved.Text = Server.HtmlEncode(txtLocInvolved.Text = dermatology.LocInvolved);
            lblSymptoms.Text = Server.HtmlEncode(txtSymptoms.Text = dermatology.Symptoms);
            lblConditionWorse.Text = Server.HtmlEncode(txtConditionWorse.Text = dermatology.ConditionWorse);
            lblConditionBetter.Text = Server.HtmlEncode(txtConditionBetter.Text = dermatology.ConditionBetter);
            lblPastTreatments.Text = Server.HtmlEncode(txtPastTreatments.Text = dermatology.PastTreatments);
            lblRelevantHist.Text = Server.HtmlEncode(txtRelFamHist.Text = dermatology.RelevantHist);
            lblListOfMeds.Text = Server.HtmlEncode(txtMedList.Text = dermatology.ListOfMeds);
            lblAllergies.Text = Server.HtmlEncode(txtAllergies.Text = dermatology.Allergies);
            lblPhysExamFindings.Text = Server.HtmlEncode(txtPhysExamFindings.Text = dermatology.PhysExamFindings);
            lblAdditionalInfo.Text = Server.HtmlEncode(txtAdditInfo.Text = dermatology.AdditionalInfo);
            lblFollowup.Text = Server.HtmlEncode(txtFollowUp.Text = dermatology.Followup);

            lblInAbsOfTeleService.Text = dermatology.InAbsOfTeleService;

            if (rbAbsenceOfServiceMyself.Text == lblInAbsOfTeleService.Text) rbAbsenceOfServiceMyself.Checked = true;
            if (rbAbsenceOfServiceUrgent.Text == lblInAbsOfTeleService.Text) rbAbsenceOfServiceUrgent.Checked = true;
            if (rbAbsenceOfServiceInPerson.Text == lblInAbsOfTeleService.Text) rbAbsenceOfServiceInPerson.Checked = true;
            if (rbAbsenceOfServiceNoCare.Text == lblInAbsOfTeleService.Text) rbAbsenceOfServiceNoCare.Checked = true;
            if (rbAbsenceOfServiceOther.Text == lblInAbsOfTeleService.Text) rbAbsenceOfServiceOther.Checked = true;

            if (rbAbsenceOfServiceOther.Checked)
            {
                // UpdateDermatology stores the button Text, then ": ", then the detail. Skipping
                // the first 7 characters removes that prefix; for example, "Other: clinic visit"
                // becomes "clinic visit". A value of 6 characters or fewer gives "".
                txtAbsenceOfServiceOther.Text = dermatology.InAbsOfTeleServiceOther.Length > 6 ? dermatology.InAbsOfTeleServiceOther.Substring(7) : ""; //remove the text "Other: " from the other text 
                lblInAbsOfTeleService.Text = lblInAbsOfTeleService.Text + ": " + Server.HtmlEncode(txtAbsenceOfServiceOther.Text);
            }
            else
            {
                txtAbsenceOfServiceOther.Text = "";
            }

            lblConsentedForStudy.Text = dermatology.ConsentedForStudy;

            if (rbConsentedParticipate.Text == lblConsentedForStudy.Text) rbConsentedParticipate.Checked = true;
            if (rbConsentedRefused.Text == lblConsentedForStudy.Text) rbConsentedRefused.Checked = true;


            // With no referral ID, the buttons that open or navigate to the referral are hidden.
            if (string.IsNullOrEmpty(referralID))
            {
                btnOpen.Visible = false;
                btnNavigate.Visible = false;
            }
            else
            {
                btnOpen.Visible = true;
                btnNavigate.Visible = true;
                // The client script calls ObjHandler on the parent frame with the referral ID,
                // then selects the home tab.
                btnNavigate.OnClientClick = "parent.ObjHandler.navigate('Referral', '" + referralID + "', false);parent.ObjHandler.selectHomeTab();";
                btnOpen.OnClientClick = "parent.ObjHandler.open('Referral', '" + referralID + "')";
            }
        }

        /// <summary>
        /// The reverse of LoadControls: each radio group stores the Text of its checked button, and
        /// text boxes are copied as they are. If a group has no checked button, that property keeps
        /// its previous value.
        /// </summary>
        private void UpdateDermatology(Dermatology dermatology, Document document)
        {
            dermatology.DocumentID = document.DocumentID;

            if (rbFormTypeNew.Checked)dermatology.FormType = rbFormTypeNew.Text;
            if (rbFormTypeFollowUp.Checked)dermatology.FormType = rbFormTypeFollowUp.Text;
            if (rbPregStatusYes.Checked)dermatology.PregStatus = rbPregStatusYes.Text;
            if (rbPregStatusNo.Checked)dermatology.PregStatus = rbPregStatusNo.Text;
            if (rbPregStatusNA.Checked)dermatology.PregStatus = rbPregStatusNA.Text;
            if (rbHIVPos.Checked) dermatology.HIVStatus = rbHIVPos.Text;
            if (rbHIVNeg.Checked) dermatology.HIVStatus = rbHIVNeg.Text;
            if (rbHIVUnk.Checked) dermatology.HIVStatus = rbHIVUnk.Text;
            if (rbHIVHAARTYes.Checked) dermatology.OnHAART = rbHIVHAARTYes.Text;
            if (rbHIVHAARTNo.Checked) dermatology.OnHAART = rbHIVHAARTNo.Text;
            // The TB detail is stored only with Yes and is cleared otherwise. HistOfTB for No is
            // set separately just below.
            if (rbHistOfTBYes.Checked)
            {
                dermatology.HistOfTB = rbHistOfTBYes.Text;
                dermatology.HistOfTBIfYes = txtHistOfTB.Text;
            }
            else
            {
                dermatology.HistOfTBIfYes = "";
            }
            if (rbHistOfTBNo.Checked) dermatology.HistOfTB = rbHistOfTBNo.Text;
            dermatology.SkinCondition = txtSkinCondition.Text;
            dermatology.FamSameCondition = txtFamMemberCond.Text;
            dermatology.LocOfFirst = txtLocOfFirstArea.Text;
            dermatology.LocInvolved = txtLocInvolved.Text;
            dermatology.Symptoms = txtSymptoms.Text;
            dermatology.ConditionWorse = txtConditionWorse.Text;
            dermatology.ConditionBetter = txtConditionBetter.Text;
            dermatology.PastTreatments = txtPastTreatments.Text;
            dermatology.RelevantHist = txtRelFamHist.Text;
            dermatology.ListOfMeds = txtMedList.Text;
            dermatology.Allergies = txtAllergies.Text;
            dermatology.PhysExamFindings = txtPhysExamFindings.Text;
            dermatology.AdditionalInfo = txtAdditInfo.Text;
            dermatology.Followup = txtFollowUp.Text;
            if (rbAbsenceOfServiceMyself.Checked) dermatology.InAbsOfTeleService = rbAbsenceOfServiceMyself.Text;
            if (rbAbsenceOfServiceUrgent.Checked) dermatology.InAbsOfTeleService = rbAbsenceOfServiceUrgent.Text;
            if (rbAbsenceOfServiceInPerson.Checked) dermatology.InAbsOfTeleService = rbAbsenceOfServiceInPerson.Text;
            if (rbAbsenceOfServiceNoCare.Checked) dermatology.InAbsOfTeleService = rbAbsenceOfServiceNoCare.Text;

            // The "Other" detail is stored with the button Text and ": " in front, which
            // LoadControls strips off again. Choosing any other option clears the detail.
            if (rbAbsenceOfServiceOther.Checked)
            {
                dermatology.InAbsOfTeleService = rbAbsenceOfServiceOther.Text;
                dermatology.InAbsOfTeleServiceOther = rbAbsenceOfServiceOther.Text + ": " + txtAbsenceOfServiceOther.Text;
            }
            else
            {
                dermatology.InAbsOfTeleServiceOther = "";
            }

            if (rbConsentedParticipate.Checked) dermatology.ConsentedForStudy = rbConsentedParticipate.Text;
            if (rbConsentedRefused.Checked) dermatology.ConsentedForStudy = rbConsentedRefused.Text;
        }
    }
}
