namespace FormPlugin_Dermatology
{
    using System.Data.Entity;
    using System.Linq;

    /// <summary>
    /// The plugin's own database, reached through the connection string named fpDermatologyDbContext.
    /// </summary>
    public class fpDermatologyDbContext : DbContext, IfpDermatologyDbContext
    {
        public fpDermatologyDbContext() : base("name=fpDermatologyDbContext")
        {
        }

        public DbSet<Dermatology> Dermatologys { get; set; }

        IQueryable<Dermatology> IfpDermatologyDbContext.Dermatologys
        {
            get { return Dermatologys; }
        }

        public void Add<T>(T entity) where T : class
        {
            Set<T>().Add(entity);
        }

        public void Remove<T>(T entity) where T : class
        {
            Set<T>().Remove(entity);
        }

        public T Create<T>() where T : class
        {
            return Set<T>().Create();
        }

        /// <summary>
        /// Loads the row with this key and marks it for removal.
        /// </summary>
        public void RemoveByID<T>(object id) where T : class, new()
        {
            Set<T>().Remove(Set<T>().Find(id));
        }
    }
}
