namespace FormPlugin_Dermatology
{
    using System;
    using System.Linq;
    using System.Web;

    public class MockDbContext : IfpDermatologyDbContext
    {
        #region Dermatology Table, filled with mock data for testing

        /// <summary>
        /// Must be assigned before Dermatologys is read, or AsQueryable throws on a null array.
        /// </summary>
        public Dermatology[] TestDermatologys;

        public IQueryable<Dermatology> Dermatologys
        {
            // Wraps the array, so queries run in memory with LINQ to Objects rather than against
            // MySQL.
            get { return TestDermatologys.AsQueryable(); }
        }
        #endregion

        /// <summary>
        /// Save pending changes to teh database. Not implemented.
        /// </summary>
        /// <returns></returns>
        public int SaveChanges()
        {
            // Throws on every call, so any test code that saves through this mock fails.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Inserts a new entity into the table for type T. Not implemented.
        /// </summary>
        /// <typeparam name="T">Table/Entity type</typeparam>
        /// <param name="entity"></param>
        public void Add<T>(T entity) where T : class
        {
            // Throws, so code under test cannot insert rows through the mock.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes an existing entity from the database. Not implemented.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entity"></param>
        public void Remove<T>(T entity) where T : class
        {
            // Throws, so removal cannot be exercised through the mock.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates a table with the specified name for the specified class, if it doesn't exist. Attempts to modify an existing table if it doesn't relect the class definition. Not implemented.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public T Create<T>() where T : class
        {
            // Throws, so entities cannot be created through the mock.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Remove an item from the table with the specified type and ID. Not implemented.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        public void RemoveByID<T>(object id) where T : class, new()
        {
            // Throws, so removal by ID cannot be exercised through the mock.
            throw new NotImplementedException();
        }
    }
}
