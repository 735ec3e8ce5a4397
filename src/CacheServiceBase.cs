/*
 * Wraps one LiteDB collection of T so that subclasses can keep cached records in a file. A
 * subclass must call InitDatabase before any other member, because InitDatabase opens the
 * database, selects the collection and creates indexes from CacheSettingAttribute on T's public
 * properties. The get, insert, update, count and delete members then all work on that shared
 * collection.
 */
using System.Linq.Expressions;
using System.Reflection;
using LiteDB;
using QuaraNo.Common.IO;

namespace QuaraNo.Common.Caching.LiteDB
{
    public abstract class CacheServiceBase<T>
        where T : CacheModelBase, new()
    {
        /// <summary>
        /// Both fields stay null until InitDatabase assigns them, so calling other members earlier
        /// dereferences null.
        /// </summary>
        protected LiteDatabase _db = null!;
        protected ILiteCollection<T> _collection = null!;

        /// <summary>
        /// These expose the same database and collection instances to code in this assembly.
        /// </summary>
        internal LiteDatabase DB => _db;
        internal ILiteCollection<T> Collection => _collection;

        /// <summary>
        /// Initializes the DB and collection
        /// </summary>
        /// <param name="databasePath">Folder where the cache file is</param>
        /// <param name="cacheFilename">Name of the cache file</param>
        /// <param name="collectionName">Name of the collection within the file</param>
        protected virtual void InitDatabase(string databasePath, string cacheFilename, string collectionName)
        {
            // The folder must already exist, because it is not created here.
            if(!PathHelpers.DirectoryExists(databasePath))
            {
                throw new DirectoryNotFoundException(databasePath);
            }

            var fullFilePath = PathHelpers.Normalize(databasePath, cacheFilename);

            if(OS.Current == OS.RunningOS.macOS)
            {
                // *************************
                // I don't know why, but this takes for ever to init on macOS when not in exclusive mode.
                // SEE: https://github.com/mbdavid/LiteDB/issues/2524
                // *************************
                _db = new LiteDatabase(new ConnectionString("Filename=" + fullFilePath + ";upgrade=true;mode=Exclusive"));
            }
            else
            {
                // upgrade=true lets LiteDB open a data file in an older format by upgrading it.
                _db = new LiteDatabase(new ConnectionString("Filename=" + fullFilePath + ";upgrade=true"));
            }

            _collection = _db.GetCollection<T>(collectionName);

            // Add index on Property where Index setting is selected
            foreach (var prop in typeof(T).GetProperties())
            {
                var attribute = prop.GetCustomAttribute<CacheSettingAttribute>();
                // Properties without the attribute, or set to None, get no index; Unique passes
                // true to EnsureIndex so that two records with the same value in that property are
                // rejected.
                if (attribute != null && attribute.Index != CacheSettingAttribute.Indexing.None)
                {
                    _collection.EnsureIndex(prop.Name, attribute.Index == CacheSettingAttribute.Indexing.Unique);
                }
            }
        }

        public virtual T? Get(int id)
        {
            // Returns the first record with that Id, or null when none matches.
            return _collection.Find(x => x.Id == id)?.FirstOrDefault();
        }

        public virtual T? Get(Expression<Func<T, bool>> expression)
        {
            return _collection.Find(expression)?.FirstOrDefault();
        }

        public virtual BsonValue Insert(T model)
        {
            return _collection.Insert(model);
        }

        public virtual bool Update(T model)
        {
            if (model == null) throw new Exception("Model does not have a cache id");

            return _collection.Update(model);
        }

        public virtual int Count()
        {
            return _collection.Count();
        }

        public virtual int Count(Expression<Func<T, bool>> expression)
        {
            // Counts by enumerating every matching record.
            return _collection.Find(expression).Count();
        }

        /// <summary>
        /// Returns how many records were removed, which is 0 when no record matches.
        /// </summary>
        public virtual int Delete(int id) => _collection.DeleteMany(x => x.Id == id);

        public virtual int Delete(Expression<Func<T, bool>> expression) => _collection.DeleteMany(expression);
    }
}
