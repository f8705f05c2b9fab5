/*
 * Entity Framework entity mapped to the "dermatology" table, one row per dermatology form. Every
 * clinical answer is kept as a free string, and DocumentID ties the row to a SecondOpinion
 * Document that DRACResponse reads for referral, patient and author ids.
 */
namespace FormPlugin_Dermatology
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Serializable]
    [Table("dermatology")]
    public partial class Dermatology
    {
        public Dermatology()
        {
        }

        /// <summary>
        /// [Key] makes this the primary key, so Entity Framework treats it as the row identity.
        /// </summary>
        [Key]
        public int DermatologyID { get; set; }

        /// <summary>
        /// DRACResponse matches this against Document.DocumentID; with no matching Document, the
        /// response's id fields stay 0.
        /// </summary>
        public int DocumentID { get; set; }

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
        /// Column added by the PostID migration; existing rows get null there. DRACResponse does
        /// not copy it.
        /// </summary>
        public string PostID { get; set; }
    }
}
