/*
 * Declares a CreatedById property whose key type must implement IEquatable of itself.
 */
using System;

namespace GenericRepository.Core.Interfaces
{
    public interface ISaveableUserCreateTracking<TUserKey>
        where TUserKey : IEquatable<TUserKey>
    {
        TUserKey CreatedById { get; set; }

    }
}
