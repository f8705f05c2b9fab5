// Stand-in for the host's unit of work and its database: one in-memory store for the whole process.
// It starts with one site, one signed-in user, one patient and one referral.
namespace SecondOpinion
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    #region Store

    /// <summary>
    /// The host's tables. Add and Remove wait for SaveChanges, which gives new rows their ids.
    /// </summary>
    public class DataContext
    {
        static readonly object _Lock = new object();
        static readonly List<object> _Rows = new List<object>();
        static readonly Dictionary<Type, int> _LastIDs = new Dictionary<Type, int>();
        List<object> _Added = new List<object>();
        List<object> _Removed = new List<object>();

        /// <summary>
        /// The token of the starting user, as the sign-in page would hand it to a form.
        /// </summary>
        public const string StartAuthToken = "start-user-token";

        static DataContext()
        {
            var site = new Site { Name = "Main Clinic" };
            var user = new User { UserName = "doctor", AuthToken = StartAuthToken, FirstName = "Neo", LastName = "Sebina", Email = "neo.sebina@example.org" };
            user.Sites.Add(site);
            user.PhoneNumbers.Add(new PhoneNumber { Type = "Mobile", Number = "+267 7100 0001" });
            user.Addresses.Add(new Address { Street = "1 Hospital Way", City = "Gaborone", Country = "Botswana" });
            var patient = new Patient { Site = site, Author = user, FirstName = "Mpho", LastName = "Kgosi", VisibleID = "P-0001", DateOfBirth = new DateTime(1980, 5, 1), Gender = "F", CreatedDt = DateTime.Now, UpdatedDt = DateTime.Now };
            var referral = new Referral { Patient = patient, Author = user, SecondaryID = "R-0001", Summary = "Itching rash on both forearms", Body = "Contact dermatitis", Urgency = 2, Ready = true, CreatedDt = DateTime.Now, UpdatedDt = DateTime.Now };
            var context = new DataContext();
            foreach (object row in new object[] { site, user, patient, referral }) context.Add(row);
            context.SaveChanges();
        }

        #region Tables

        public IQueryable<Document> Documents { get { return Set<Document>(); } }
        public IQueryable<Referral> Referrals { get { return Set<Referral>(); } }
        public IQueryable<User> Users { get { return Set<User>(); } }
        public IQueryable<PAssembly> PAssemblys { get { return Set<PAssembly>(); } }
        public IQueryable<DocumentType> DocumentTypes { get { return Set<DocumentType>(); } }
        public IQueryable<Specialty> Specialties { get { return Set<Specialty>(); } }
        public IQueryable<ePatientLookup> ePatientLookups { get { return Set<ePatientLookup>(); } }
        public IQueryable<SigRConnection> SigRConnections { get { return Set<SigRConnection>(); } }

        IQueryable<T> Set<T>()
        {
            return Rows<T>(row => true).AsQueryable();
        }

        /// <summary>
        /// The saved rows of type T that match, as a list of their own.
        /// </summary>
        public static List<T> Rows<T>(Func<T, bool> match)
        {
            lock (_Lock) return _Rows.OfType<T>().Where(match).ToList();
        }

        #endregion

        #region Changes

        public T Create<T>() where T : new()
        {
            return new T();
        }

        public void Add<T>(T entity)
        {
            _Added.Add(entity);
        }

        public void Remove<T>(T entity)
        {
            _Removed.Add(entity);
        }

        /// <summary>
        /// Stores the added rows, numbering each type's rows from 1, drops the removed ones, and
        /// returns how many rows changed.
        /// </summary>
        public int SaveChanges()
        {
            int changed = 0;
            lock (_Lock)
            {
                foreach (object row in _Added.Where(r => !_Rows.Contains(r)).Distinct())
                {
                    Type type = row.GetType();
                    int id;
                    _LastIDs.TryGetValue(type, out id);
                    _LastIDs[type] = ++id;
                    var key = type.GetProperty(type.Name + "ID");
                    if (key != null) key.SetValue(row, id);
                    _Rows.Add(row);
                    changed++;
                }
                foreach (object row in _Removed) changed += _Rows.Remove(row) ? 1 : 0;
            }
            _Added.Clear();
            _Removed.Clear();
            return changed;
        }

        #endregion
    }

    #endregion

    #region UnitOfWorkScope

    public class UnitOfWorkScope : IDisposable
    {
        public DataContext DbContext { get; } = new DataContext();

        public int SaveChanges()
        {
            return DbContext.SaveChanges();
        }

        public void Dispose()
        {
        }
    }

    #endregion
}
