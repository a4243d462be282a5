/*
 * Declares a non-nullable DateLastModifiedUtc timestamp for the entities that implement it.
 */
using System;

namespace GenericRepository.Core.Interfaces
{
    public interface ISaveableTracking
    {
        DateTime DateLastModifiedUtc { get; set; }
    }
}
