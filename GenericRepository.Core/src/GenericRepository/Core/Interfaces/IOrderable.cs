/*
 * Marker interfaces that ask the query extension to sort by DisplayOrder, ascending or descending.
 */
namespace GenericRepository.Core.Interfaces
{
    public interface IOrderable
    {
        int DisplayOrder { get; set; }
    }

    public interface IOrderableDescending
    {
        int DisplayOrder { get; set; }
    }
}
