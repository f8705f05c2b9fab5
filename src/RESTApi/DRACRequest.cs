/*
 * Describes a dermatology referral form request as a set of plain settable properties on a nested
 * class. The properties cover patient identity, referral details, the form type and the clinical
 * questionnaire answers. The outer class adds nothing but an empty constructor, so callers work
 * with DRACRequest.DermatologyFormRequest directly. No property checks its value.
 */
using SecondOpinion;
using System;
using System.Data.SqlTypes;
using System.Web;
using System.Web.Http;

namespace FormPlugin_Dermatology.RESTApi
{
    public class DRACRequest
    {
        public DRACRequest()
        {
        }

        /// <summary>
        /// Every field of a request lives here, grouped by the comments below into patient,
        /// referral and dermatology sections.
        /// </summary>
        public class DermatologyFormRequest
        {
            public string PostID { get; set; }

            //Patient
            public string Patient_VisibleID { get; set; }
            public string Patient_SecondaryID { get; set; }
            /// <summary>
            /// Being a non-nullable DateTime, an unset date of birth is DateTime.MinValue rather
            /// than null.
            /// </summary>
            public DateTime Patient_DOB { get; set; }
            public string Patient_FirstName { get; set; }
            public string Patient_LastName { get; set; }
            public string Patient_Gender { get; set; }

            //Referral
            public string Referral_Summary { get; set; }
            /// <summary>
            /// An unset urgency reads as 0, and no range is checked.
            /// </summary>
            public int Referral_Urgency { get; set; }
            public string Referral_Body { get; set; }
            public string Referral_ClinicLocation { get; set; }
            public string Referral_SecondaryID { get; set; }

            public string FormType { get; set; }

            //derm specific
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
            /// The property shares its type's name, which C# allows, and it is DateTime.MinValue
            /// when never set.
            /// </summary>
            public DateTime DateTime { get; set; }
        }
    }
}
