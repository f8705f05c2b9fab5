/*
 * Accepts a posted dermatology referral form and stores it as a chain of patient, referral,
 * document and dermatology form records. The token is checked first, and the user must belong to
 * at least one site. A non-empty PostID that is already stored ends the request early with the
 * saved form, so a repeated post returns the earlier result. Otherwise checkRequired validates the
 * request, and one unit of work finds or creates the patient, then creates the referral and
 * document, pushing SignalR updates to review clients and dashboard connections. A second unit of
 * work stores the Dermatology row linked by DocumentID. Each created object gets an audit entry,
 * and a background task then sends a referral notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using log4net;
using log4net.Repository.Hierarchy;
using Microsoft.AspNet.SignalR;
using SecondOpinion;
using SecondOpinion.DataModel.Model.DoctorReview;
using SecondOpinion.SignalRHubs;
using SecondOpinion.Dashboard;
using SecondOpinion.RESTApi.v1;


namespace FormPlugin_Dermatology.RESTApi.Controllers
{
    public class DermatologyFormController : ApiController
    {
        /// <summary>
        /// Bus and _Log are both taken from SecondOpinionBus.Instance when the controller is
        /// constructed.
        /// </summary>
        ISecondOpinionBus Bus = SecondOpinionBus.Instance;
        log4net.ILog _Log = SecondOpinionBus.Instance.Log;

        /// <summary>
        /// Returns 401 with a null body when the token fails or the user has no sites, 400 with a
        /// null body when checkRequired fails, 200 with the stored form for a duplicate PostID or a
        /// newly created form, and 500 with the exception text on any exception.
        /// </summary>
        public HttpResponseMessage Post(DRACRequest.DermatologyFormRequest DermatologyFormRequest, string AuthToken = "")
        {
            // The token becomes the bus session name before authorization, so it is assigned even
            // when the token is later rejected.
            Bus.SessionName = AuthToken;

            // Logged before any validation, so these request fields may still be null or empty
            // here.
            _Log.Info("DermatologyFormController RESTAPI POST : Post() : Params => [ Patient_VisibleID=" + DermatologyFormRequest.Patient_VisibleID + ", Patient_SecondaryID=" + DermatologyFormRequest.Patient_SecondaryID + ", Patient_DOB=" + DermatologyFormRequest.Patient_DOB + ", Patient_Gender=" + DermatologyFormRequest.Patient_Gender + " ]");

            try
            {
                // Only checkRequired changes this value, so it stays Unauthorized when
                // authorization or the site check fails.
                HttpStatusCode iHttpStatus = HttpStatusCode.Unauthorized;
                DRACResponse.DermatologyFormResponse response = null;

                // One hub context serves every push in this request: the patient, referral,
                // dashboard and form updates.
                IHubContext context = GlobalHost.ConnectionManager.GetHubContext<ReviewHub>();

                // These locals are declared outside the unit-of-work blocks because they are read
                // after those scopes close: r by the notification task, and doc and derm by the
                // form step and the response.
                SecondOpinion.Patient p = null;
                SecondOpinion.Referral r = null;
                SecondOpinion.Document doc = null;
                SecondOpinion.User AuthorizedUser = null;
                Dermatology derm = null;
                int siteCount = 0;

                // This first scope only authenticates the user and counts its sites; the count is
                // read inside the scope, before disposal.
                using (SecondOpinion.UnitOfWorkScope uow = new SecondOpinion.UnitOfWorkScope())
                {
                    _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Authorizing User)");
                    AuthorizedUser = CRAM.Auth(AuthToken, uow);
                    if (AuthorizedUser != null)
                    {
                        _Log.Info("DermatologyFormController RESTAPI POST : Post() : (User " + AuthorizedUser.UserName + " Authorized)");
                    }
                    else
                    {
                        _Log.Info("DermatologyFormController RESTAPI POST : Post() : User Not Authorized");
                    }
                    siteCount = AuthorizedUser != null ? AuthorizedUser.Sites.Count : 0;
                }

                // A user with no sites also falls through to the final return with Unauthorized
                // and a null response.
                if (AuthorizedUser != null && siteCount > 0)
                {
                    _Log.Info("DermatologyFormController RESTAPI POST : Post() : PostID=" + DermatologyFormRequest.PostID);

                    // Check for duplicate postID
                    if (!string.IsNullOrEmpty(DermatologyFormRequest.PostID))
                    {
                        // The lookup only runs for a non-empty PostID, so posts without one always
                        // create new records.
                        _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Checking for duplicate Post)");
                        using (UnitOfWorkScope formUow = new UnitOfWorkScope())
                        {
                            derm = formUow.DbContext.Dermatologys.Where(x => x.PostID == DermatologyFormRequest.PostID).FirstOrDefault();
                            if (derm != null)
                            {
                                _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Duplicate Post found)");
                                // A duplicate skips validation, creation, auditing and
                                // notification, and answers 200 with the form already stored.
                                response = new DRACResponse.DermatologyFormResponse(derm);
                                return Request.CreateResponse(HttpStatusCode.OK, response);
                            }
                        }
                    }

                    _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Duplicate Post not found)");

                    // These copies are filled while the second scope is open so the form audit
                    // entry can use them after that scope is disposed.
                    int siteID = 0;
                    string siteName = "";
                    int patientID = 0;
                    string patientVisibleID = "";
                    int referralID = 0;
                    string referralVisibleID = "";

                    using (SecondOpinion.UnitOfWorkScope uow = new SecondOpinion.UnitOfWorkScope())
                    {
                        // Make sure AuthorizedUser has all information needed to check for Patient
                        AuthorizedUser = uow.DbContext.Users.Where(u => u.UserID == AuthorizedUser.UserID).FirstOrDefault();

                        // When validation fails, doc stays null and r stays null, so no form,
                        // audit or notification follows and the response is 400 with no body.
                        iHttpStatus = checkRequired(DermatologyFormRequest);
                        if (iHttpStatus == HttpStatusCode.OK)
                        {
                            // Step 1 - Try to get Patient
                            p = AuthorizedUser.Sites.ToList().SelectMany(s => s.Patients.ToList(), (s, pat) => new { s, pat }).
                                Where(b => b.pat.VisibleID == DermatologyFormRequest.Patient_VisibleID).
                                Select(b => b.pat).FirstOrDefault();

                            // Step 1.5 - If the Patient was not found, create a new patient
                            if (p == null)
                            {
                                // The patient search above only covers patients of the user's own
                                // sites. Here all lookup rows are loaded and matched on OMANGID
                                // against VisibleID, ignoring case; a match overwrites the
                                // request's DOB, secondary ID and names. DOB was already validated
                                // by checkRequired before this point, so clients must send one
                                // even when a lookup row will replace it.
                                SecondOpinion.ePatientLookup ep = uow.DbContext.ePatientLookups.ToList().Where(e => e.OMANGID.ToLower() == DermatologyFormRequest.Patient_VisibleID.ToLower()).FirstOrDefault();
                                if (ep != null)
                                {
                                    DermatologyFormRequest.Patient_DOB = ep.DOB;
                                    DermatologyFormRequest.Patient_SecondaryID = ep.FacilityNumber;
                                    // Names are split on single spaces: the first token becomes
                                    // the first name and the last token the last name. For
                                    // example, "Mary Ann Smith" gives "Mary" and "Smith", while
                                    // "Mary" alone gives "Mary" and an empty last name.
                                    string[] splitNames = ep.PatientName.Split(' ');
                                    string first = splitNames.Count() >= 1 ? splitNames[0] : "";
                                    string last = splitNames.Count() >= 2 ? splitNames[splitNames.Count() - 1] : "";
                                    DermatologyFormRequest.Patient_FirstName = first;
                                    DermatologyFormRequest.Patient_LastName = last;
                                }
                                // If either name is missing, both are replaced. A lone "Mary"
                                // therefore ends up stored as first "" and last "Anonymous".
                                if (string.IsNullOrEmpty(DermatologyFormRequest.Patient_FirstName) || string.IsNullOrEmpty(DermatologyFormRequest.Patient_LastName))
                                {
                                    DermatologyFormRequest.Patient_FirstName = "";
                                    DermatologyFormRequest.Patient_LastName = "Anonymous";
                                }

                                _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Creating Patient)");
                                p = uow.DbContext.Create<SecondOpinion.Patient>();
                                // A new patient goes to the first site that the user's Sites
                                // collection yields.
                                p.Site = AuthorizedUser.Sites.FirstOrDefault();
                                p.Author = AuthorizedUser;
                                // Timestamps come from the request's DateTime, not the server
                                // clock; the referral and document below use the same value.
                                p.CreatedDt = p.UpdatedDt = DermatologyFormRequest.DateTime;

                                p.FirstName = DermatologyFormRequest.Patient_FirstName;
                                p.LastName = DermatologyFormRequest.Patient_LastName;
                                p.VisibleID = DermatologyFormRequest.Patient_VisibleID;
                                p.SPatientID = DermatologyFormRequest.Patient_SecondaryID;
                                p.DateOfBirth = DermatologyFormRequest.Patient_DOB;
                                p.Gender = DermatologyFormRequest.Patient_Gender;

                                uow.DbContext.Add(p);
                                // The save comes before the broadcast and the audit entry, both of
                                // which read values from the saved patient.
                                uow.SaveChanges();

                                _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Patient Created)");
                                // Every connected client is told the patient's site changed.
                                context.Clients.All.UpdateReview("Site", p.Site.SiteID.ToString());

                                // Auditing
                                Bus.AuditEntry(new AuditParams()
                                {
                                    Action = "Create",
                                    Source = "RESTApi",
                                    CUID = AuthorizedUser.UserID,
                                    CUUsername = AuthorizedUser.UserName,
                                    SiteID = p.Site.SiteID, SiteName = p.Site.Name,
                                    PatientID = 0, PatientVisibleID = "", // not populated yet
                                    ReferralID = 0, ReferralVisibleID = "", // not populated yet
                                    ObjectType = "Patient",
                                    ObjectID = p.PatientID,
                                    ObjectAddtnl = p.VisibleID
                                });
                            }

                            // Step 2 - Create Referral
                            _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Creating Referral)");
                            // The referral is built with new and then added. It is marked ready
                            // and not public, and its specialty is the first one named exactly
                            // "Dermatology", which is null if there is none.
                            r = new SecondOpinion.Referral();
                            r.SecondaryID = DermatologyFormRequest.Referral_SecondaryID;
                            r.Author = AuthorizedUser;
                            r.Patient = p;
                            r.Ready = true;
                            r.Summary = DermatologyFormRequest.Referral_Summary;
                            r.Body = DermatologyFormRequest.Referral_Body;
                            r.Urgency = DermatologyFormRequest.Referral_Urgency;
                            r.Specialty = uow.DbContext.Specialties.ToList().Where(s => s.Name == "Dermatology").FirstOrDefault();
                            r.ClinicLocation = DermatologyFormRequest.Referral_ClinicLocation;
                            r.CreatedDt = r.UpdatedDt = DermatologyFormRequest.DateTime;
                            r.isPublic = false;
                            uow.DbContext.Add(r);
                            // Saved before the dashboard loop and notification, which both read
                            // from the stored referral.
                            uow.SaveChanges();

                            _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Referral Created)");
                            // Clients are told the patient changed, identified by its PatientID.
                            context.Clients.All.UpdateReview("Patient", r.Patient.PatientID.ToString());

                            // Auditing
                            Bus.AuditEntry(new AuditParams()
                            {
                                Action = "Create",
                                Source = "RESTApi",
                                CUID = AuthorizedUser.UserID,
                                CUUsername = AuthorizedUser.UserName,
                                SiteID = r.Patient.Site.SiteID, SiteName = r.Patient.Site.Name,
                                PatientID = r.Patient.PatientID, PatientVisibleID = r.Patient.VisibleID,
                                ReferralID = 0, ReferralVisibleID = "", // not populated yet
                                ObjectType = "Referral",
                                ObjectID = r.ReferralID,
                                ObjectAddtnl = r.SecondaryID
                            });

                            // Update Dashboard to notify of new referral
                            var connections = uow.DbContext.SigRConnections.ToList();
                            // Every stored SignalR connection is checked, and a row is pushed only
                            // to connections whose DashGroup and user match the rules below; other
                            // groups are ignored.
                            foreach (var s in connections)
                            {
                                switch (s.DashGroup)
                                {
                                    case "tabWRIHC":
                                        // This group only receives the row on connections
                                        // belonging to the referral's author.
                                        if (s.User.UserID == r.Author.UserID)
                                        {
                                            context.Clients.Client(s.ConnectionId).addDashRow(s.DashGroup, CDM.newRowForWRIHC(r, false, s.User));
                                        }
                                        break;
                                    case "tabWRATM":
                                        // This group only receives the row on connections of users
                                        // listed among the referral's doctors.
                                        if (r.Doctors.Any(rd => rd.User.UserID == s.User.UserID))
                                        {
                                            context.Clients.Client(s.ConnectionId).addDashRow(s.DashGroup, CDM.newRowForWRATM_PR_UR(r, s.User));
                                        }
                                        break;
                                    case "tabUR":
                                        // A connection gets the row only if the referral is not
                                        // public and has no doctors, and the user has access to
                                        // the patient's site. A restricted specialist must also
                                        // hold the referral's specialty; a restricted user whose
                                        // only specialty differs from Dermatology gets no row.
                                        bool restricted = s.User.RestrictedSpecialist;
                                        IList<SecondOpinion.Specialty> userSpecialties = null;
                                        if (restricted)
                                        {
                                            userSpecialties = uow.DbContext.Specialties.Where(sp => sp.Doctors.Any(d => d.User.UserID == s.User.UserID)).ToList();
                                        }
                                        if (!r.isPublic && (r.Doctors == null || r.Doctors.Count() == 0)
                                            && SecondOpinionBus.Instance.UserHasAccessToSite(s.User, r.Patient.Site, false)
                                            && (!restricted || userSpecialties.Any(us => us.SpecialtyID == r.Specialty.SpecialtyID)))
                                        {
                                            context.Clients.Client(s.ConnectionId).addDashRow(s.DashGroup, CDM.newRowForWRATM_PR_UR(r, s.User));
                                        }
                                        break;
                                }
                            }

                            // Step 3 - Create Document
                            _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Creating Document)");
                            // The document is created in the same unit of work and linked to both
                            // the referral and the patient. Its type is the one whose GUID equals
                            // the fixed string below.
                            doc = uow.DbContext.Create<SecondOpinion.Document>();

                            doc.UpdatedDt = doc.CreatedDt = DermatologyFormRequest.DateTime;
                            doc.FileName = "Dermatology Form";
                            doc.Description = "Dermatology Form";
                            doc.Referral = r;
                            doc.Patient = p;
                            doc.Author = AuthorizedUser;
                            doc.DocumentType = uow.DbContext.DocumentTypes.ToList().Where(dt => dt.GUID == "f234a8c5-2cb1-4ea2-ba59-45a982a1f319").FirstOrDefault();
                            uow.DbContext.Add(doc);
                            uow.SaveChanges();

                            _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Document Created)");

                            // These values are copied while the scope is still open, for the form
                            // audit entry written after it closes.
                            siteID = doc.Patient.Site.SiteID;
                            siteName = doc.Patient.Site.Name;
                            patientID = doc.Patient.PatientID;
                            patientVisibleID = doc.Patient.VisibleID;
                            referralID = doc.Referral.ReferralID;
                            referralVisibleID = doc.Referral.SecondaryID;
                        }
                    }

                    // doc is non-null only when validation passed and the patient, referral and
                    // document saves finished without throwing.
                    if (doc != null)
                    {
                        // The form is stored in a separate unit of work and joined to the document
                        // only through the scalar DocumentID.
                        using (UnitOfWorkScope formUow = new UnitOfWorkScope())
                        {
                            // Step 4 - Create the Dermatology form under the Document
                            _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Creating Dermatology)");
                            derm = formUow.DbContext.Create<Dermatology>();
                            derm.DocumentID = doc.DocumentID;
                            derm.PostID = DermatologyFormRequest.PostID;
                            // Each text field falls back to an empty string, so none of these
                            // columns is stored as null. PostID is copied as is and may be null.
                            derm.FormType = DermatologyFormRequest.FormType ?? "";
                            derm.PregStatus = DermatologyFormRequest.PregStatus ?? "";
                            derm.HIVStatus = DermatologyFormRequest.HIVStatus ?? "";
                            derm.OnHAART = DermatologyFormRequest.OnHAART ?? "";
                            derm.HistOfTB = DermatologyFormRequest.HistOfTB ?? "";
                            derm.HistOfTBIfYes = DermatologyFormRequest.HistOfTBIfYes ?? "";
                            derm.SkinCondition = DermatologyFormRequest.SkinCondition ?? "";
                            derm.FamSameCondition = DermatologyFormRequest.FamSameCondition ?? "";
                            derm.LocOfFirst = DermatologyFormRequest.LocOfFirst ?? "";
                            derm.LocInvolved = DermatologyFormRequest.LocInvolved ?? "";
                            derm.Symptoms = DermatologyFormRequest.Symptoms ?? "";
                            derm.ConditionWorse = DermatologyFormRequest.ConditionWorse ?? "";
                            derm.ConditionBetter = DermatologyFormRequest.ConditionBetter ?? "";
                            derm.PastTreatments = DermatologyFormRequest.PastTreatments ?? "";
                            derm.RelevantHist = DermatologyFormRequest.RelevantHist ?? "";
                            derm.ListOfMeds = DermatologyFormRequest.ListOfMeds ?? "";
                            derm.Allergies = DermatologyFormRequest.Allergies ?? "";
                            derm.PhysExamFindings = DermatologyFormRequest.PhysExamFindings ?? "";
                            derm.AdditionalInfo = DermatologyFormRequest.AdditionalInfo ?? "";
                            derm.Followup = DermatologyFormRequest.Followup ?? "";
                            derm.InAbsOfTeleService = DermatologyFormRequest.InAbsOfTeleService ?? "";
                            derm.InAbsOfTeleServiceOther = DermatologyFormRequest.InAbsOfTeleServiceOther ?? "";
                            derm.ConsentedForStudy = DermatologyFormRequest.ConsentedForStudy ?? "";

                            formUow.DbContext.Add(derm);
                            // After this save, derm holds the DermatologyID that the audit entry
                            // and the response use.
                            formUow.SaveChanges();

                            _Log.Info("DermatologyFormController RESTAPI POST : Post() : (Created Dermatology)");
                            // Clients are told the referral changed, using the ID copied from the
                            // earlier scope.
                            context.Clients.All.UpdateReview("Referral", referralID.ToString());
                        }

                        // Auditing
                        Bus.AuditEntry(new AuditParams()
                        {
                            Action = "Create",
                            Source = "RESTApi",
                            CUID = AuthorizedUser.UserID,
                            CUUsername = AuthorizedUser.UserName,
                            SiteID = siteID, SiteName = siteName,
                            PatientID = patientID, PatientVisibleID = patientVisibleID,
                            ReferralID = referralID, ReferralVisibleID = referralVisibleID,
                            ObjectType = "Plugin",
                            ObjectID = derm.DermatologyID,
                            ObjectAddtnl = "FormPlugin_Dermatology"
                        });

                        // A new form answers 200, because iHttpStatus is still OK from validation.
                        response = new DRACResponse.DermatologyFormResponse(derm);
                    }
                }

                // This point is only reached after the whole chain has been stored, because an
                // exception in any step jumps to the catch block instead.
                if (r != null)
                {
                    // The notification runs on a background task that Post does not wait for, so
                    // the response can return first. The task captures r and AuthToken.
                    Task.Factory.StartNew(() =>
                    {
                        _Log.Info("DermatologyFormController RESTAPI POST : Post() : Sending SMS in another thread");
                        SecondOpinion.ws.utility.NotificationsRequest nr = new SecondOpinion.ws.utility.NotificationsRequest();
                        nr.Type = "ReferralReady";
                        nr.ObjectID = r.ReferralID;
                        nr.AuthToken = AuthToken;
                        SecondOpinion.ws.utility u = new SecondOpinion.ws.utility();
                        // The bool returned by sendNotifications is logged as successful or
                        // failed. An exception thrown inside the task is logged only by the
                        // continuation, which runs when the task faults.
                        _Log.Info("DermatologyFormController RESTAPI POST : Post() : Sending SMS in another thread " + (u.sendNotifications(nr) ? "successful" : "failed"));
                    }).ContinueWith(t => _Log.Info("DermatologyFormController RESTAPI POST : Post() : Sending SMS Exception=" + t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted);
                }

                // The status set above is paired with whatever response was built, which is null
                // for 401 and 400.
                return Request.CreateResponse(iHttpStatus, response);
            }
            catch (Exception ex)
            {
                _Log.Info("DermatologyFormController RESTAPI POST : Post() : Exception=" + ex.ToString());
                // The full exception text is sent as the body of the 500 response, and was logged
                // at Info level just before.
                return Request.CreateResponse(HttpStatusCode.InternalServerError, ex.ToString());
            }
        }

        /// <summary>
        /// Checks all four rules and logs every failure before answering, so a single request logs
        /// all of its problems at once. Returns BadRequest if any rule failed, otherwise OK.
        /// </summary>
        private HttpStatusCode checkRequired(DRACRequest.DermatologyFormRequest DermatologyFormRequest)
        {
            bool isBadRequest = false;
            // The date of birth must be later than this parsed date. Day and month are both 1, so
            // either date order reads the same, and a default DateTime also fails.
            DateTime epochDate = DateTime.Parse("1/1/1000");

            if (string.IsNullOrEmpty(DermatologyFormRequest.Patient_VisibleID))
            {
                _Log.Info("DermatologyFormController RESTAPI POST : checkRequired() : BadRequest : Patient_VisibleID is null or empty");
                isBadRequest = true;
            }

            if (DermatologyFormRequest.Patient_DOB <= epochDate)
            {
                _Log.Info("DermatologyFormController RESTAPI POST : checkRequired() : BadRequest : Patient_DOB is <= epochDate");
                isBadRequest = true;
            }

            if (string.IsNullOrEmpty(DermatologyFormRequest.Referral_Summary))
            {
                _Log.Info("DermatologyFormController RESTAPI POST : checkRequired() : BadRequest : Referral_Summary is null or empty");
                isBadRequest = true;
            }

            // The negated comparison rejects zero and negative urgency values alike.
            if (!(DermatologyFormRequest.Referral_Urgency > 0))
            {
                _Log.Info("DermatologyFormController RESTAPI POST : checkRequired() : BadRequest : Referral_Urgency is <= 0");
                isBadRequest = true;
            }

            if (isBadRequest)
            {
                return HttpStatusCode.BadRequest;
            }
            else
            {
                return HttpStatusCode.OK;
            }
        }
    }
}
