/*
 * Stores Book records through a LiteDB-backed cache service in a books.db file inside the folder
 * named by the first argument. It then prints the result of each insert, get, update, count and
 * delete in turn.
 */
using QuaraNo.Common.Caching.LiteDB;

// The folder must already exist; opening the cache in a missing folder throws.
var service = new BookService(args[0]);

var first = service.Insert(new Book { Isbn = "978-0", Author = "Ann" }).AsInt32;
var second = service.Insert(new Book { Isbn = "978-1", Author = "Ann" }).AsInt32;
service.Insert(new Book { Isbn = "978-2", Author = "Bob" });
Console.WriteLine($"Insert: ids {first}, {second}");

var book = service.Get(first)!;
Console.WriteLine($"Get by id {first}: {book.Isbn} by {book.Author}");
Console.WriteLine($"Get by author Bob: {service.Get(x => x.Author == "Bob")?.Isbn}");

book.Author = "Bob";
Console.WriteLine($"Update {first}: {service.Update(book)}");

Console.WriteLine($"Count all: {service.Count()}");
// After the update both the first and third books have author Bob, so this count is 2.
Console.WriteLine($"Count by author Bob: {service.Count(x => x.Author == "Bob")}");

Console.WriteLine($"Delete by id {second}: {service.Delete(second)}");
Console.WriteLine($"Delete by author Bob: {service.Delete(x => x.Author == "Bob")}");

public class Book : CacheModelBase
{
    [CacheSetting(Index = CacheSettingAttribute.Indexing.Unique)]
    public string Isbn { get; set; } = "";

    [CacheSetting(Index = CacheSettingAttribute.Indexing.Index)]
    public string Author { get; set; } = "";
}

public class BookService : CacheServiceBase<Book>
{
    public BookService(string folder)
    {
        InitDatabase(folder, "books.db", "books");
    }
}
