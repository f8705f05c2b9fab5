// Stand-in for MySQL's Entity Framework 6 provider (MySql.Data.Entity.EF6), written over MySql.Data: the
// provider manifest, SQL for the command trees that the plug-in and EF's own start-up produce, and
// creating, finding and dropping the database. Every value reaches the server as a parameter.
namespace MySql.Data.MySqlClient
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;

    #region Provider services

    public class MySqlProviderServices : DbProviderServices
    {
        /// <summary>
        /// The instance that EF takes from the provider named in the configuration.
        /// </summary>
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        /// <summary>
        /// One manifest serves every server version, so the token needs no connection.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // The token is fixed in this stub and no call reaches the server, unlike MySQL's
            // provider, which opens the connection and derives the token from the server's version
            // so it can pick a manifest to match.
            return "MySQL";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var generator = new MySqlSqlGenerator();
            var command = new MySqlCommand(generator.Generate(commandTree));
            foreach (var parameter in commandTree.Parameters)
            {
                command.Parameters.Add(new MySqlParameter { ParameterName = parameter.Key, DbType = DbTypeOf(parameter.Value) });
            }
            command.Parameters.AddRange(generator.Values.ToArray());
            return CreateCommandDefinition(command);
        }

        #region Database

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            return Convert.ToInt32(OnServer(connection, "SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @name", c => c.ExecuteScalar())) > 0;
        }

        /// <summary>
        /// Creates the database named by the connection, then its tables.
        /// </summary>
        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            OnServer(connection, "CREATE DATABASE {database}", c => c.ExecuteNonQuery());
            using (var database = new MySqlConnection(connection.ConnectionString))
            {
                database.Open();
                new MySqlCommand(DbCreateDatabaseScript(null, storeItemCollection), database).ExecuteNonQuery();
            }
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            OnServer(connection, "DROP DATABASE {database}", c => c.ExecuteNonQuery());
        }

        /// <summary>
        /// A CREATE TABLE for each table of the model, with its primary key.
        /// </summary>
        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            var script = new StringBuilder();
            foreach (EntitySet set in storeItemCollection.GetItems<EntityContainer>().SelectMany(c => c.BaseEntitySets.OfType<EntitySet>()))
            {
                var columns = set.ElementType.Properties.Select(p => Quote(p.Name) + " " + StoreType(p.TypeUsage) + (p.Nullable ? " NULL" : " NOT NULL") +
                    (p.StoreGeneratedPattern == StoreGeneratedPattern.Identity ? " AUTO_INCREMENT" : ""));
                script.AppendFormat("CREATE TABLE {0} ({1}, PRIMARY KEY ({2}));\n", Quote(Table(set)), string.Join(", ", columns),
                    string.Join(", ", set.ElementType.KeyMembers.Select(k => Quote(k.Name))));
            }
            return script.ToString();
        }

        /// <summary>
        /// Runs a command on the server without opening the connection's database, which may not
        /// exist; {database} in the text stands for its quoted name, @name for its name as a value.
        /// </summary>
        static object OnServer(DbConnection connection, string sql, Func<MySqlCommand, object> run)
        {
            var builder = new MySqlConnectionStringBuilder(connection.ConnectionString);
            string database = builder.Database;
            builder.Database = "";
            using (var server = new MySqlConnection(builder.ConnectionString))
            {
                server.Open();
                var command = new MySqlCommand(sql.Replace("{database}", Quote(database)), server);
                command.Parameters.AddWithValue("@name", database);
                return run(command);
            }
        }

        static string StoreType(TypeUsage type)
        {
            Facet length;
            return type.EdmType.Name + (type.EdmType.Name == "varchar" && type.Facets.TryGetValue("MaxLength", false, out length) ? "(" + length.Value + ")" : "");
        }

        #endregion

        #region Helpers

        internal static string Quote(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }

        /// <summary>
        /// The table's name; its schema (dbo) is left out, as MySQL has none within a database.
        /// </summary>
        internal static string Table(EntitySetBase set)
        {
            return set.Table ?? set.Name;
        }

        internal static DbType DbTypeOf(TypeUsage type)
        {
            return (DbType)Enum.Parse(typeof(DbType), ((PrimitiveType)type.EdmType).PrimitiveTypeKind.ToString());
        }

        #endregion
    }

    #endregion

    #region Provider manifest

    /// <summary>
    /// The MySQL types that the model and EF's __MigrationHistory table need.
    /// </summary>
    class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        /// <summary>
        /// This manifest describes seven store types, fewer than MySQL's provider, which also lists
        /// tinyint, decimal, double, char, text and others; any model property whose kind has no
        /// entry here fails in GetStoreType.
        /// </summary>
        const string Xml = @"<ProviderManifest Namespace='MySql' xmlns='http://schemas.microsoft.com/ado/2006/04/edm/providermanifest'><Types>
<Type Name='bool' PrimitiveTypeKind='Boolean'/>
<Type Name='int' PrimitiveTypeKind='Int32'/>
<Type Name='bigint' PrimitiveTypeKind='Int64'/>
<Type Name='datetime' PrimitiveTypeKind='DateTime'><FacetDescriptions><Precision Minimum='0' Maximum='6' DefaultValue='0' Constant='false'/></FacetDescriptions></Type>
<Type Name='varchar' PrimitiveTypeKind='String'><FacetDescriptions><MaxLength Minimum='1' Maximum='16383' DefaultValue='255' Constant='false'/><Unicode DefaultValue='true' Constant='true'/><FixedLength DefaultValue='false' Constant='true'/></FacetDescriptions></Type>
<Type Name='longtext' PrimitiveTypeKind='String'><FacetDescriptions><MaxLength DefaultValue='2147483647' Constant='true'/><Unicode DefaultValue='true' Constant='true'/><FixedLength DefaultValue='false' Constant='true'/></FacetDescriptions></Type>
<Type Name='longblob' PrimitiveTypeKind='Binary'><FacetDescriptions><MaxLength DefaultValue='2147483647' Constant='true'/><FixedLength DefaultValue='false' Constant='true'/></FacetDescriptions></Type>
</Types></ProviderManifest>";

        static readonly Dictionary<PrimitiveTypeKind, string> PlainTypes = new Dictionary<PrimitiveTypeKind, string>
        {
            { PrimitiveTypeKind.Boolean, "bool" }, { PrimitiveTypeKind.Int32, "int" }, { PrimitiveTypeKind.Int64, "bigint" }, { PrimitiveTypeKind.DateTime, "datetime" }
        };

        public MySqlProviderManifest() : base(XmlReader.Create(new StringReader(Xml)))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            PrimitiveType edmType = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            switch (storeType.EdmType.Name)
            {
                case "varchar": return TypeUsage.CreateStringTypeUsage(edmType, true, false, (int)storeType.Facets["MaxLength"].Value);
                case "longtext": return TypeUsage.CreateStringTypeUsage(edmType, true, false);
                case "longblob": return TypeUsage.CreateBinaryTypeUsage(edmType, false);
                default: return TypeUsage.CreateDefaultTypeUsage(edmType);
            }
        }

        /// <summary>
        /// Strings of a known length up to 16383 become varchar, longer ones longtext.
        /// </summary>
        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            PrimitiveTypeKind kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            Facet length;
            bool sized = edmType.Facets.TryGetValue("MaxLength", false, out length) && !length.IsUnbounded && length.Value != null && (int)length.Value <= 16383;
            switch (kind)
            {
                case PrimitiveTypeKind.String:
                    return sized ? TypeUsage.CreateStringTypeUsage(Store("varchar"), true, false, (int)length.Value) : TypeUsage.CreateStringTypeUsage(Store("longtext"), true, false);
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateBinaryTypeUsage(Store("longblob"), false);
                default:
                    // Decimal, Double, Guid and the other kinds left out of PlainTypes throw in
                    // this stub, whereas MySQL's provider maps each of them to a MySQL column
                    // type.
                    if (!PlainTypes.ContainsKey(kind)) throw new NotSupportedException("No MySQL type for " + kind + " here.");
                    return TypeUsage.CreateDefaultTypeUsage(Store(PlainTypes[kind]));
            }
        }

        PrimitiveType Store(string name)
        {
            return StoreTypeNameToStorePrimitiveType[name];
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Every information type throws here, unlike MySQL's provider, which returns the store
            // schema definition and mapping that EF uses to read an existing database's tables.
            throw new NotSupportedException("No schema information for " + informationType + ".");
        }
    }

    #endregion

    #region SQL generator

    /// <summary>
    /// Writes MySQL for a command tree. Each relational expression becomes clauses of one SELECT,
    /// merged into its input's SELECT where SQL's order of clauses keeps the meaning, else over it
    /// as a derived table; so a limit over a sort stays in one SELECT and keeps its order.
    /// </summary>
    class MySqlSqlGenerator
    {
        /// <summary>
        /// The parameters that carry the tree's constants.
        /// </summary>
        public readonly List<MySqlParameter> Values = new List<MySqlParameter>();
        readonly Dictionary<string, string> _Aliases = new Dictionary<string, string>();
        int _Names;

        static readonly Dictionary<DbExpressionKind, string> Comparisons = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, " = " }, { DbExpressionKind.NotEquals, " <> " }, { DbExpressionKind.LessThan, " < " },
            { DbExpressionKind.LessThanOrEquals, " <= " }, { DbExpressionKind.GreaterThan, " > " }, { DbExpressionKind.GreaterThanOrEquals, " >= " }
        };

        static readonly Dictionary<PrimitiveTypeKind, string> CastTypes = new Dictionary<PrimitiveTypeKind, string>
        {
            { PrimitiveTypeKind.Boolean, "SIGNED" }, { PrimitiveTypeKind.Int32, "SIGNED" }, { PrimitiveTypeKind.Int64, "SIGNED" },
            { PrimitiveTypeKind.String, "CHAR" }, { PrimitiveTypeKind.DateTime, "DATETIME" }
        };

        class Select
        {
            public string Columns, From, Where, GroupBy, OrderBy, Limit, Offset;

            /// <summary>
            /// The alias whose columns are the rows of this SELECT before its column list.
            /// </summary>
            public string Row;

            public override string ToString()
            {
                return "SELECT " + (Columns ?? "*") + " FROM " + From + (Where == null ? "" : " WHERE " + Where) +
                    (GroupBy == null ? "" : " GROUP BY " + GroupBy) + (OrderBy == null ? "" : " ORDER BY " + OrderBy) +
                    (Limit == null && Offset == null ? "" : " LIMIT " + (Limit ?? "18446744073709551615")) + (Offset == null ? "" : " OFFSET " + Offset);
            }
        }

        public string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null) return Query(query.Query);

            var modification = (DbModificationCommandTree)tree;
            var set = (EntitySetBase)((DbScanExpression)modification.Target.Expression).Target;
            string table = MySqlProviderServices.Table(set);
            _Aliases[modification.Target.VariableName] = table;
            string from = " FROM " + Quote(table) + " WHERE ";

            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var sets = insert.SetClauses.Cast<DbSetClause>().ToDictionary(s => ((DbPropertyExpression)s.Property).Property.Name, s => s.Value);
                string sql = "INSERT INTO " + Quote(table) + " (" + string.Join(", ", sets.Keys.Select(Quote)) +
                    ") VALUES (" + string.Join(", ", sets.Values.Select(Sql)) + ")";
                if (insert.Returning == null) return sql;
                // The new row: its keys as inserted, or the identity the server has just given.
                var keys = set.ElementType.KeyMembers.Select(k => Quote(table) + "." + Quote(k.Name) + " = " +
                    (sets.ContainsKey(k.Name) ? Sql(sets[k.Name]) : "LAST_INSERT_ID()"));
                return sql + "; SELECT " + Columns(insert.Returning) + from + string.Join(" AND ", keys);
            }

            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                string sql = "UPDATE " + Quote(table) + " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(s => Sql(s.Property) + " = " + Sql(s.Value))) +
                    " WHERE " + Sql(update.Predicate);
                return update.Returning == null ? sql : sql + "; SELECT " + Columns(update.Returning) + from + Sql(update.Predicate);
            }

            return "DELETE" + from + Sql(((DbDeleteCommandTree)tree).Predicate);
        }

        #region Relational expressions

        string Query(DbExpression e)
        {
            return Relation(e, "t" + ++_Names, s => false).ToString();
        }

        /// <summary>
        /// The SELECT of a relational expression whose rows the variable names: the expression's own
        /// clauses, or a new SELECT over it where wrap says that clauses may not be added to them.
        /// </summary>
        Select Relation(DbExpression e, string variable, Func<Select, bool> wrap)
        {
            Select s = Clauses(e);
            if (s == null)
            {
                var scan = e as DbScanExpression;
                s = new Select { From = (scan != null ? Quote(MySqlProviderServices.Table(scan.Target)) : "(" + Sql(e) + ")") + " AS " + Quote(variable), Row = variable };
            }
            else if (wrap(s))
            {
                s = new Select { From = "(" + s + ") AS " + Quote(variable), Row = variable };
            }
            _Aliases[variable] = s.Row;
            return s;
        }

        Select Input(DbExpressionBinding input, Func<Select, bool> wrap)
        {
            return Relation(input.Expression, input.VariableName, wrap);
        }

        /// <summary>
        /// True when the SELECT already has a column list, an order or a limit, after which a WHERE,
        /// GROUP BY or ORDER BY would come too late.
        /// </summary>
        static bool Shaped(Select s)
        {
            return s.Columns != null || s.OrderBy != null || s.Limit != null || s.Offset != null;
        }

        Select Clauses(DbExpression e)
        {
            Select s;
            switch (e)
            {
                case DbFilterExpression filter:
                    s = Input(filter.Input, Shaped);
                    s.Where = (s.Where == null ? "" : s.Where + " AND ") + Sql(filter.Predicate);
                    return s;
                case DbProjectExpression project:
                    s = Input(project.Input, x => x.Columns != null);
                    s.Columns = Columns(project.Projection);
                    return s;
                case DbSortExpression sort:
                    s = Input(sort.Input, Shaped);
                    s.OrderBy = Order(sort.SortOrder);
                    return s;
                case DbSkipExpression skip:
                    s = Input(skip.Input, Shaped);
                    s.OrderBy = Order(skip.SortOrder);
                    s.Offset = Sql(skip.Count);
                    return s;
                case DbLimitExpression limit:
                    s = Relation(limit.Argument, "t" + ++_Names, x => x.Limit != null);
                    s.Limit = Sql(limit.Limit);
                    return s;
                case DbGroupByExpression group:
                    s = Relation(group.Input.Expression, group.Input.VariableName, Shaped);
                    _Aliases[group.Input.GroupVariableName] = s.Row;
                    var names = ((RowType)((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    var values = group.Keys.Select(Sql).Concat(group.Aggregates.Select(Aggregate)).ToList();
                    if (group.Keys.Count > 0) s.GroupBy = string.Join(", ", values.Take(group.Keys.Count));
                    s.Columns = string.Join(", ", values.Select((v, i) => v + " AS " + Quote(names[i].Name)));
                    return s;
                default:
                    // Joins, applies, unions and the other relational kinds give null here, so
                    // Relation hands them to Sql, which throws; MySQL's generator writes joins and
                    // set operations for these trees.
                    return null;
            }
        }

        string Columns(DbExpression projection)
        {
            var row = (DbNewInstanceExpression)projection;
            var names = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((a, i) => Sql(a) + " AS " + Quote(names[i].Name)));
        }

        string Order(IList<DbSortClause> keys)
        {
            return string.Join(", ", keys.Select(k => Sql(k.Expression) + (k.Ascending ? "" : " DESC")));
        }

        string Aggregate(DbAggregate aggregate)
        {
            var function = (DbFunctionAggregate)aggregate;
            string name = function.Function.Name.ToUpperInvariant();
            return (name == "BIGCOUNT" ? "COUNT" : name) + "(" + (function.Distinct ? "DISTINCT " : "") + Sql(function.Arguments[0]) + ")";
        }

        #endregion

        #region Scalar expressions

        string Sql(DbExpression e)
        {
            switch (e)
            {
                case DbPropertyExpression property:
                    return Quote(_Aliases[((DbVariableReferenceExpression)property.Instance).VariableName]) + "." + Quote(property.Property.Name);
                case DbConstantExpression constant:
                    var value = new MySqlParameter("@v" + Values.Count, constant.Value) { DbType = MySqlProviderServices.DbTypeOf(constant.ResultType) };
                    Values.Add(value);
                    return value.ParameterName;
                case DbParameterReferenceExpression parameter:
                    return "@" + parameter.ParameterName;
                case DbNullExpression _:
                    return "NULL";
                case DbComparisonExpression comparison:
                    return "(" + Sql(comparison.Left) + Comparisons[comparison.ExpressionKind] + Sql(comparison.Right) + ")";
                case DbAndExpression and:
                    return "(" + Sql(and.Left) + " AND " + Sql(and.Right) + ")";
                case DbOrExpression or:
                    return "(" + Sql(or.Left) + " OR " + Sql(or.Right) + ")";
                case DbNotExpression not:
                    return "(NOT " + Sql(not.Argument) + ")";
                case DbIsNullExpression isNull:
                    return "(" + Sql(isNull.Argument) + " IS NULL)";
                case DbCaseExpression choice:
                    return "CASE" + string.Concat(choice.When.Select((w, i) => " WHEN " + Sql(w) + " THEN " + Sql(choice.Then[i]))) + " ELSE " + Sql(choice.Else) + " END";
                case DbCastExpression cast:
                    return "CAST(" + Sql(cast.Argument) + " AS " + CastTypes[((PrimitiveType)cast.ResultType.EdmType).PrimitiveTypeKind] + ")";
                case DbIsEmptyExpression isEmpty:
                    return "(NOT EXISTS (" + Query(isEmpty.Argument) + "))";
                case DbNewInstanceExpression collection when collection.ResultType.EdmType is CollectionType:
                    // A table of constant rows, such as the single row that a scalar query is selected from.
                    return string.Join(" UNION ALL ", collection.Arguments.Select(a => "SELECT " + Sql(a) + " AS X"));
                default:
                    // Function calls, LIKE, arithmetic and every other kind not matched above
                    // throw in this stub, while MySQL's generator writes SQL for them.
                    throw new NotSupportedException("No MySQL for " + e.ExpressionKind + " expressions here.");
            }
        }

        static string Quote(string name)
        {
            return MySqlProviderServices.Quote(name);
        }

        #endregion
    }

    #endregion
}
