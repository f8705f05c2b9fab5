/*
 * Declares the data-access contract for Dermatology records: a queryable set for reads, generic
 * Add, Remove, Create and RemoveByID calls, and SaveChanges to commit changes.
 */
using System.Linq;

namespace FormPlugin_Dermatology
{
    public interface IfpDermatologyDbContext
    {
        System.Linq.IQueryable<Dermatology> Dermatologys { get; }
        int SaveChanges();
        void Add<T> (T entity) where T : class;
        void Remove<T>(T entity) where T : class;
        T Create<T>() where T : class;
        /// <summary>
        /// 根据类型和键值删除一个对象
        /// </summary>
        void RemoveByID<T>(object id) where T : class, new();
       
    }
}
