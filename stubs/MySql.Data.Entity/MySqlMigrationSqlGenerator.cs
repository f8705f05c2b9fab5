// Stand-in for MySQL's migration SQL generator: Migrations/Configuration.cs constructs it, but no job
// runs the migrations, so it writes no SQL.
namespace MySql.Data.Entity
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations.Model;
    using System.Data.Entity.Migrations.Sql;

    public class MySqlMigrationSqlGenerator : MigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            throw new NotSupportedException("Migrations are not run: the database is created from the model.");
        }
    }
}
