/*
 * Marks a model property for indexing when CacheServiceBase opens its collection; Unique also
 * enforces distinct values.
 */
namespace QuaraNo.Common.Caching.LiteDB
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class CacheSettingAttribute : Attribute
    {
        public enum Indexing
        {
            None = 0,
            Index = 0b01,
            Unique = 0b10,
        }

        public Indexing Index { get; set; } = Indexing.None;
    }
}
