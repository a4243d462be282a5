/*
 * Marks soft-deletable entities; queries keep only rows whose DateDeletedUtc is null.
 */
using System;

namespace GenericRepository.Core.Interfaces
{
    public interface ISaveableDelete
    {
        DateTime? DateDeletedUtc { get; set; }
    }
}
