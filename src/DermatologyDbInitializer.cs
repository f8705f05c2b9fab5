/*
 * Initializer that creates the dermatology database only when it is missing. Its Seed inserts no
 * rows.
 */
namespace FormPlugin_Dermatology
{
    using System.Data.Entity;
    using System.Web;
    using MySql.Data.MySqlClient;
    using SecondOpinion;
    
    #region Initializer
    
    public class DermatologyDbInitializer : CreateDatabaseIfNotExists<fpDermatologyDbContext>
    {
        #region Overrides of CreateDatabaseIfNotExists<fpDermatologyDbContext>
        
        protected override void Seed(fpDermatologyDbContext context)
        {
            // Nothing is added before this save, so a new database starts with empty tables.
            context.SaveChanges();
        }

        #endregion
    }

    #endregion
}
