namespace FormPlugin_Dermatology
{
    using System;

    /// <summary>
    /// Unit of work over the plugin's own database; the host's records go through the host's own
    /// unit of work.
    /// </summary>
    public class UnitOfWorkScope : IDisposable
    {
        fpDermatologyDbContext _DbContext = new fpDermatologyDbContext();

        public IfpDermatologyDbContext DbContext
        {
            get { return _DbContext; }
        }

        /// <summary>
        /// Writes the changes made through DbContext; returns the number of rows written.
        /// </summary>
        public int SaveChanges()
        {
            return _DbContext.SaveChanges();
        }

        public void Dispose()
        {
            _DbContext.Dispose();
        }
    }
}
