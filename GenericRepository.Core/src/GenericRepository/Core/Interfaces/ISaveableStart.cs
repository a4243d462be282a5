/*
 * Declares a non-nullable StartUtc timestamp for the entities that implement it.
 */
using System;

namespace GenericRepository.Core.Interfaces
{
    public interface ISaveableStart
    {
        DateTime StartUtc { get; set; }
    }
}
