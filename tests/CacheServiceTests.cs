/*
 * These xUnit tests drive CacheServiceBase through a small ItemService that keeps Item records in
 * a LiteDB file. Item marks one property unique, one indexed and one with a plain setting, so the
 * indexes made on opening can be checked against LiteDB's $indexes system collection. The other
 * tests insert through a helper that reads the returned id as an int. They then check Get, Update,
 * Count and Delete by id and by condition, including the cases where nothing matches.
 */
using LiteDB;
using QuaraNo.Common.Caching.LiteDB;
using Xunit;

namespace QuaraNo.Common.Caching.LiteDB.Tests
{
    public class Item : CacheModelBase
    {
        [CacheSetting(Index = CacheSettingAttribute.Indexing.Unique)]
        public string Code { get; set; } = "";

        [CacheSetting(Index = CacheSettingAttribute.Indexing.Index)]
        public string Group { get; set; } = "";

        /// <summary>
        /// This property is marked without an index setting, so it gets no index, and the index
        /// test expects none for Note.
        /// </summary>
        [CacheSetting]
        public string Note { get; set; } = "";
    }

    public class ItemService : CacheServiceBase<Item>
    {
        public ItemService(string folder)
        {
            InitDatabase(folder, "cache.db", "items");
        }

        /// <summary>
        /// Lists the index names LiteDB records for the items collection in its $indexes system
        /// collection.
        /// </summary>
        public IEnumerable<string> IndexNames =>
            _db.GetCollection("$indexes").Find(Query.EQ("collection", "items")).Select(x => x["name"].AsString);
    }

    public class CacheServiceTests
    {
        /// <summary>
        /// Each test opens its own cache in a fresh temporary folder, so no test sees another's
        /// records.
        /// </summary>
        private static ItemService Open() => new(Directory.CreateTempSubdirectory().FullName);

        private static int Insert(ItemService service, string code, string group) =>
            service.Insert(new Item { Code = code, Group = group }).AsInt32;

        [Fact]
        public void OpenCache_MakesFileAndIndexesMarkedProperties()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var service = new ItemService(folder);

            Assert.True(File.Exists(Path.Combine(folder, "cache.db")));
            // The _id index always exists on a LiteDB collection, while Code and Group come from
            // their markings.
            Assert.Equal(new[] { "_id", "Code", "Group" }, service.IndexNames.Order());
        }

        [Fact]
        public void OpenCache_MissingFolder_ThrowsAndMakesNoFile()
        {
            var folder = Path.Combine(Directory.CreateTempSubdirectory().FullName, "missing");

            Assert.Throws<DirectoryNotFoundException>(() => new ItemService(folder));
            Assert.False(File.Exists(Path.Combine(folder, "cache.db")));
        }

        [Fact]
        public void OpenCache_UniqueRefusesSameValue_IndexTakesIt()
        {
            var service = Open();
            Insert(service, "a", "g");

            Insert(service, "b", "g");
            // A second Code "a" breaks the unique index even with a new Group, and the count of 2
            // shows the failed insert stored nothing.
            Assert.Throws<LiteException>(() => Insert(service, "a", "h"));
            Assert.Equal(2, service.Count());
        }

        [Fact]
        public void Insert_ReturnsStoredId()
        {
            var service = Open();
            var id = Insert(service, "a", "g");

            Assert.Equal("a", service.Get(id)!.Code);
        }

        [Fact]
        public void Get_ByIdAndByCondition()
        {
            var service = Open();
            Insert(service, "a", "g");
            var id = Insert(service, "b", "h");

            Assert.Equal("b", service.Get(id)!.Code);
            Assert.Equal(id, service.Get(x => x.Group == "h")!.Id);
        }

        [Fact]
        public void Update_ReplacesStoredRecord()
        {
            var service = Open();
            var item = service.Get(Insert(service, "a", "g"))!;
            item.Group = "h";

            Assert.True(service.Update(item));
            Assert.Equal("h", service.Get(item.Id)!.Group);
        }

        [Fact]
        public void NoMatch_GetGivesNull_UpdateGivesFalse_NullUpdateThrows()
        {
            var service = Open();
            Insert(service, "a", "g");

            Assert.Null(service.Get(99));
            Assert.Null(service.Get(x => x.Group == "h"));
            // Id 99 was never inserted, so there is no record to replace.
            Assert.False(service.Update(new Item { Id = 99, Code = "b" }));
            // Assert.Throws needs the exact type Exception here, not a subclass of it.
            Assert.Throws<Exception>(() => service.Update(null!));
        }

        [Fact]
        public void Count_AllAndByCondition()
        {
            var service = Open();
            Insert(service, "a", "g");
            Insert(service, "b", "g");
            Insert(service, "c", "h");

            Assert.Equal(3, service.Count());
            Assert.Equal(2, service.Count(x => x.Group == "g"));
        }

        [Fact]
        public void Delete_ByIdAndByCondition()
        {
            var service = Open();
            var id = Insert(service, "a", "g");
            Insert(service, "b", "h");
            Insert(service, "c", "h");

            Assert.Equal(1, service.Delete(id));
            // Both items in group h are removed, so the delete reports 2 and the collection ends
            // empty.
            Assert.Equal(2, service.Delete(x => x.Group == "h"));
            Assert.Equal(0, service.Count());
        }
    }
}
