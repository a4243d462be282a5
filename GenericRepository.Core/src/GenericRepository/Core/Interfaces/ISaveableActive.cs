/*
 * Marks entities whose queries keep only rows with IsActive true, unless they are also
 * soft-deletable.
 */
namespace GenericRepository.Core.Interfaces
{
    public interface ISaveableActive
    {
        bool IsActive { get; set; }
    }
}
