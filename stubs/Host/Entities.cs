// Stand-in for the host's data model: plain entities with <Type>ID keys and just the members the
// plug-in reads or sets. Lists that the host fills from its database are read from the store.
namespace SecondOpinion
{
    using System;
    using System.Collections.Generic;
    using SecondOpinion.DataModel.Model.DoctorReview;

    public class Site
    {
        public int SiteID { get; set; }
        public string Name { get; set; }
        public ICollection<Patient> Patients { get { return DataContext.Rows<Patient>(p => p.Site == this); } }
    }

    public class User
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string AuthToken { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool RestrictedSpecialist { get; set; }
        public ICollection<Site> Sites { get; } = new List<Site>();
        public ICollection<PhoneNumber> PhoneNumbers { get; } = new List<PhoneNumber>();
        public ICollection<Address> Addresses { get; } = new List<Address>();
    }

    public class PhoneNumber
    {
        public string Type { get; set; }
        public string Number { get; set; }
    }

    public class Address
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
    }

    public class Patient
    {
        public int PatientID { get; set; }
        public Site Site { get; set; }
        public User Author { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string VisibleID { get; set; }
        public string SPatientID { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string Gender { get; set; }
    }

    /// <summary>
    /// A row of the national patient register, found by national id (OMANGID).
    /// </summary>
    public class ePatientLookup
    {
        public int ePatientLookupID { get; set; }
        public string OMANGID { get; set; }
        public string PatientName { get; set; }
        public DateTime DOB { get; set; }
        public string FacilityNumber { get; set; }
    }

    public class Specialty
    {
        public int SpecialtyID { get; set; }
        public string Name { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
        public ICollection<Doctor> Doctors { get; } = new List<Doctor>();
    }

    public class Referral
    {
        public int ReferralID { get; set; }
        public string SecondaryID { get; set; }
        public User Author { get; set; }
        public Patient Patient { get; set; }
        public bool Ready { get; set; }
        public string Summary { get; set; }
        public string Body { get; set; }
        public int Urgency { get; set; }
        public Specialty Specialty { get; set; }
        public string ClinicLocation { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
        public bool isPublic { get; set; }
        public ICollection<Doctor> Doctors { get; } = new List<Doctor>();
    }

    public class Document
    {
        public int DocumentID { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
        public string FileName { get; set; }
        public string Description { get; set; }
        public Referral Referral { get; set; }
        public Patient Patient { get; set; }
        public User Author { get; set; }
        public DocumentType DocumentType { get; set; }
        public ICollection<Comment> Comments { get { return DataContext.Rows<Comment>(c => c.Document == this); } }
    }

    public class Comment
    {
        public int CommentID { get; set; }
        public Document Document { get; set; }
    }

    #region Plug-in registration

    public class PAssembly
    {
        public int PAssemblyID { get; set; }
        public string DLL { get; set; }
        public string Namespece { get; set; }
        public string DbContextClass { get; set; }
        public string FormClass { get; set; }
        public ICollection<PRelationship> Relationships { get; } = new List<PRelationship>();
    }

    /// <summary>
    /// Tells the host how a plug-in table joins one of its own.
    /// </summary>
    public class PRelationship
    {
        public string Table1 { get; set; }
        public string Table1Field { get; set; }
        public string Table2 { get; set; }
        public string Table2Field { get; set; }
    }

    public class DocumentType
    {
        public int DocumentTypeID { get; set; }
        public DateTime CreatedDt { get; set; }
        public DateTime UpdatedDt { get; set; }
        public bool isPlugin { get; set; }
        public string Name { get; set; }
        public string GUID { get; set; }
        public string ViewPageName { get; set; }
        public string LargeIcon { get; set; }
        public string ParentIDType { get; set; }
        public PAssembly PAssembly { get; set; }
    }

    #endregion

    /// <summary>
    /// A browser's dashboard connection: which dashboard tab (DashGroup) of which user it shows.
    /// </summary>
    public class SigRConnection
    {
        public int SigRConnectionID { get; set; }
        public string ConnectionId { get; set; }
        public string DashGroup { get; set; }
        public User User { get; set; }
    }
}

namespace SecondOpinion.DataModel.Model.DoctorReview
{
    /// <summary>
    /// A specialist, as assigned to a referral or listed under a specialty.
    /// </summary>
    public class Doctor
    {
        public int DoctorID { get; set; }
        public SecondOpinion.User User { get; set; }
    }
}
