/*
 * Code-first migrations configuration for fpDermatologyDbContext that turns off automatic
 * migrations and emits MySQL DDL.
 */
namespace FormPlugin_Dermatology.Migrations {
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using MySql.Data.Entity;
    using MySql.Data.MySqlClient;

    internal sealed class Configuration : DbMigrationsConfiguration<fpDermatologyDbContext> {        
        public Configuration() {
            // Schema changes apply only through explicit migration classes such as PostID.
            AutomaticMigrationsEnabled = false;
            // Maps the MySql provider name to its generator so migration operations become MySQL
            // statements.
            SetSqlGenerator("MySql.Data.MySqlClient", new MySqlMigrationSqlGenerator());
        }

        protected override void Seed(fpDermatologyDbContext context) {            
        }        
    }
}
