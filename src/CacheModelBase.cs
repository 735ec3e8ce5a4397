/*
 * Base for cached records, giving each an integer LiteDB document key.
 */
using LiteDB;

namespace QuaraNo.Common.Caching.LiteDB
{
    public abstract class CacheModelBase
    {
        [BsonId]
        public int Id { get; set; }
    }
}
