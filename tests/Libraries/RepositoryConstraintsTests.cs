/*
 * Checks which rows ApplyRepositoryConstraints keeps and in what order, depending on which marker
 * interfaces the row type implements. One plain Row class carries every property the constraints
 * read, and each subclass only adds interfaces. R builds the rows, Ids runs them through the
 * extension as an in-memory IQueryable, and SortedIds feeds three rows in a fixed order for the
 * sort cases.
 */
using System;
using System.Linq;
using GenericRepository.Core.Extensions;
using GenericRepository.Core.Interfaces;
using Xunit;

namespace Tests.Libraries
{
    public class RepositoryConstraintsTests
    {
        /// <summary>
        /// Base row with all the fields a constraint can filter or sort on, so every marker
        /// subclass below shares one shape.
        /// </summary>
        public class Row
        {
            public int Id { get; set; }
            public int DisplayOrder { get; set; }
            public bool IsActive { get; set; }
            public DateTime? DateDeletedUtc { get; set; }
        }
        public class Deletable : Row, ISaveableDelete { }
        public class Active : Row, ISaveableActive { }
        public class ActiveDeletable : Row, ISaveableActive, ISaveableDelete { }
        public class Asc : Row, IOrderable { }
        public class Desc : Row, IOrderableDescending { }
        public class AscDesc : Row, IOrderable, IOrderableDescending { }

        /// <summary>
        /// A deleted row gets the current UTC time in DateDeletedUtc and a live row gets null; rows
        /// default to active with order 0.
        /// </summary>
        static T R<T>(int id, bool active = true, bool deleted = false, int order = 0) where T : Row, new() =>
            new T { Id = id, IsActive = active, DateDeletedUtc = deleted ? DateTime.UtcNow : null, DisplayOrder = order };

        /// <summary>
        /// AsQueryable lets an in-memory array go through the IQueryable extension; the result is
        /// projected to ids so assertions compare order as well as membership.
        /// </summary>
        static int[] Ids<T>(params T[] rows) where T : Row =>
            rows.AsQueryable().ApplyRepositoryConstraints().Select(r => r.Id).ToArray();

        /// <summary>
        /// DisplayOrder values are 2, 3, 1 for ids 1, 2, 3, so ascending yields 3, 1, 2, descending
        /// yields 2, 1, 3, and no sort keeps 1, 2, 3.
        /// </summary>
        static int[] SortedIds<T>() where T : Row, new() => Ids(R<T>(1, order: 2), R<T>(2, order: 3), R<T>(3, order: 1));

        [Fact]
        public void SoftDeletedRowsAreHidden() =>
            Assert.Equal(new[] { 1 }, Ids(R<Deletable>(1), R<Deletable>(2, deleted: true)));

        [Fact]
        public void InactiveRowsAreHiddenUnlessTheTypeIsAlsoDeletable()
        {
            Assert.Equal(new[] { 1 }, Ids(R<Active>(1), R<Active>(2, active: false)));
            // With ISaveableDelete also present, the inactive row 2 is kept.
            Assert.Equal(new[] { 1, 2 }, Ids(R<ActiveDeletable>(1), R<ActiveDeletable>(2, active: false)));
        }

        [Fact]
        public void SortsByDisplayOrderAscendingOrDescendingButNotWhenTheTypeHasBoth()
        {
            Assert.Equal(new[] { 3, 1, 2 }, SortedIds<Asc>());
            Assert.Equal(new[] { 2, 1, 3 }, SortedIds<Desc>());
            // A type marked for both directions comes back in input order, so no sort was applied.
            Assert.Equal(new[] { 1, 2, 3 }, SortedIds<AscDesc>());
        }
    }
}
