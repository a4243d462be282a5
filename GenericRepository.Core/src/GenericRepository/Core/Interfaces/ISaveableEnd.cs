/*
 * Declares a non-nullable EndUtc timestamp for the entities that implement it.
 */
using System;

namespace GenericRepository.Core.Interfaces
{
    public interface ISaveableEnd
    {
        DateTime EndUtc { get; set; }
    }
}
