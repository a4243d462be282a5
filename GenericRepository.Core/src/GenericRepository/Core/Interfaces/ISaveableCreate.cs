/*
 * Declares a non-nullable DateCreatedUtc timestamp for the entities that implement it.
 */
using System;

namespace GenericRepository.Core.Interfaces
{
    public interface ISaveableCreate
    {
        DateTime DateCreatedUtc { get; set; }
    }
}
