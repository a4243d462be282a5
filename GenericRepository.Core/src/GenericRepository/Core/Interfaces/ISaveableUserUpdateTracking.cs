/*
 * Declares a LastModifiedById property whose key type must implement IEquatable of itself.
 */
using System;

namespace GenericRepository.Core.Interfaces
{
    public interface ISaveableUserUpdateTracking<TUserKey>
        where TUserKey : IEquatable<TUserKey>
    {
        TUserKey LastModifiedById { get; set; }

    }
}
