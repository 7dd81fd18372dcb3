/*
 * Tests LINQ specifications against an EF Core in-memory database of items 1 to 6, each priced at
 * its id. Each combination is checked as a compiled predicate on loaded items and as an expression
 * run inside the EF query, and both must select the same ids.
 */
using System.Linq.Expressions;
using BRINOVIO.Common.Specification;
using Microsoft.EntityFrameworkCore;

namespace BRINOVIO.Common.Tests;

public class Item
{
    public int Id { get; set; }
    public int Price { get; set; }

    /// <summary>
    /// A new in-memory EF Core database with items 1..count, each priced at its id.
    /// </summary>
    public static Db Database(int count)
    {
        var db = new Db();
        db.Items.AddRange(Enumerable.Range(1, count).Select(id => new Item { Id = id, Price = id }));
        db.SaveChanges();
        return db;
    }

    public class Db : DbContext
    {
        /// <summary>
        /// Each context gets a new GUID as its database name, so every Database call starts from an
        /// empty store.
        /// </summary>
        private readonly string _name = Guid.NewGuid().ToString();
        public DbSet<Item> Items => Set<Item>();
        protected override void OnConfiguring(DbContextOptionsBuilder options) => options.UseInMemoryDatabase(_name);
    }
}

public class SpecificationTests
{
    private class Spec : LinqSpecification<Item>
    {
        private readonly Expression<Func<Item, bool>> _expression;
        public Spec(Expression<Func<Item, bool>> expression) => _expression = expression;
        public override Expression<Func<Item, bool>> AsExpression() => _expression;
    }

    /// <summary>
    /// With above3 = {4,5,6} and even = {2,4,6}: And gives {4,6}, AndNot gives {5}, and Or gives
    /// {2,4,5,6}. OrNot adds the odd prices 1, 3, 5 to above3, Not gives {1,2,3}, and AnyOf over an
    /// empty list selects nothing.
    /// </summary>
    public static TheoryData<string, int[]> Combinations => new()
    {
        { "And", new[] { 4, 6 } },
        { "AndNot", new[] { 5 } },
        { "Or", new[] { 2, 4, 5, 6 } },
        { "OrNot", new[] { 1, 3, 4, 5, 6 } },
        { "Not", new[] { 1, 2, 3 } },
        { "Any", new[] { 1, 2, 3, 4, 5, 6 } },
        { "None", new int[0] },
        { "AnyOf", new[] { 1, 3 } },
        { "AnyOfNothing", new int[0] },
    };

    [Theory]
    [MemberData(nameof(Combinations))]
    public void Combined_specifications_filter_in_memory_and_in_EF_queries(string combination, int[] expected)
    {
        var above3 = new Spec(item => item.Price > 3);
        var even = new Spec(item => item.Price % 2 == 0);
        var spec = combination switch
        {
            "And" => above3.And(even),
            "AndNot" => above3.AndNot(even),
            "Or" => above3.Or(even),
            "OrNot" => above3.OrNot(even),
            "Not" => above3.Not(),
            "Any" => LinqSpecification.Any<Item>(),
            "None" => LinqSpecification.None<Item>(),
            "AnyOf" => LinqSpecification.AnyOf(new[] { 1, 3 }, price => new Spec(item => item.Price == price)),
            _ => LinqSpecification.AnyOf(new int[0], price => new Spec(item => item.Price == price)),
        };
        using var db = Item.Database(6);

        // IsSatisfiedBy runs on items that are already loaded. The second query hands the combined
        // expression to EF, and its OrderBy fixes the result order for the comparison.
        Assert.Equal(expected, db.Items.AsEnumerable().Where(spec.IsSatisfiedBy).Select(item => item.Id));
        Assert.Equal(expected, db.Items.Where(spec.AsExpression()).OrderBy(item => item.Id).Select(item => item.Id));
    }
}
