/*
 * Turns a stored Dermatology form into a response object for a JSON call. The nested
 * DermatologyFormResponse copies the form answers and looks up the matching SecondOpinion Document
 * for referral, patient and author ids.
 */
namespace FormPlugin_Dermatology.RESTApi
{
    using System;
    using System.Linq;
    using System.Web;
    using SecondOpinion;

    /// <summary>
    /// Outer class holds no state; it only groups the response type.
    /// </summary>
    public class DRACResponse
    {
        /// <summary>
        /// Response type returned from JSON call
        /// </summary>
        public class DermatologyFormResponse
        {
            /// <summary>
            /// Set only from a found Document, not from the form. For example, a form with
            /// DocumentID 42 and no Document 42 yields DocumentID 0, and ReferralID, PatientID and
            /// Author_UserID are also 0.
            /// </summary>
            public int DocumentID { get; set; }

            public int ReferralID { get; set; }

            public int PatientID { get; set; }

            public int Author_UserID
            {
                get;
                set;
            }

            public string FormType { get; set; }

            public string PregStatus { get; set; }

            public string HIVStatus { get; set; }

            public string OnHAART { get; set; }

            public string HistOfTB { get; set; }

            public string HistOfTBIfYes { get; set; }

            public string SkinCondition { get; set; }

            public string FamSameCondition { get; set; }

            public string LocOfFirst { get; set; }

            public string LocInvolved { get; set; }

            public string Symptoms { get; set; }

            public string ConditionWorse { get; set; }

            public string ConditionBetter { get; set; }

            public string PastTreatments { get; set; }

            public string RelevantHist { get; set; }

            public string ListOfMeds { get; set; }

            public string Allergies { get; set; }

            public string PhysExamFindings { get; set; }

            public string AdditionalInfo { get; set; }

            public string Followup { get; set; }

            public string InAbsOfTeleService { get; set; }

            public string InAbsOfTeleServiceOther { get; set; }

            public string ConsentedForStudy { get; set; }

            /// <summary>
            /// No constructor line assigns this, so it stays DateTime.MinValue unless a caller sets
            /// it.
            /// </summary>
            public DateTime DateTime { get; set; }

            public DermatologyFormResponse(Dermatology d)
            {
                // The scope is disposed once the Document lookup ends; the field copying below
                // does not use it.
                using (var dbc = new SecondOpinion.UnitOfWorkScope())
                {
                    // ToList loads every Document into memory before filtering. FirstOrDefault
                    // gives null when none matches, and the first match when several share the id.
                    var doc = dbc.DbContext.Documents.ToList().Where(document => document.DocumentID == d.DocumentID).FirstOrDefault();

                    if(doc != null)
                    {
                        DocumentID = doc.DocumentID;
                        // Referral, Patient and Author must each be non-null here, or a
                        // NullReferenceException is thrown.
                        ReferralID = doc.Referral.ReferralID;
                        PatientID = doc.Patient.PatientID;
                        Author_UserID = doc.Author.UserID;
                    }
                }

                // Form answers are copied whether or not a Document was found; DermatologyID and
                // PostID are not carried over.
                FormType = d.FormType;

                PregStatus = d.PregStatus;
                HIVStatus = d.HIVStatus;
                OnHAART = d.OnHAART;
                HistOfTB = d.HistOfTB;
                HistOfTBIfYes = d.HistOfTBIfYes;

                SkinCondition = d.SkinCondition;
                FamSameCondition = d.FamSameCondition;
                LocOfFirst = d.LocOfFirst;
                LocInvolved = d.LocInvolved;
                Symptoms = d.Symptoms;
                ConditionWorse = d.ConditionWorse;
                ConditionBetter = d.ConditionBetter;
                PastTreatments = d.PastTreatments;

                RelevantHist = d.RelevantHist;
                ListOfMeds = d.ListOfMeds;
                Allergies = d.Allergies;
                PhysExamFindings = d.PhysExamFindings;

                AdditionalInfo = d.AdditionalInfo;
                Followup = d.Followup;
                InAbsOfTeleService = d.InAbsOfTeleService;
                InAbsOfTeleServiceOther = d.InAbsOfTeleServiceOther;
                ConsentedForStudy = d.ConsentedForStudy;
            }
        }
    }
}
