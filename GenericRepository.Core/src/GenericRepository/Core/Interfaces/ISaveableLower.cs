/*
 * Declares a key property named with a lowercase id, typed by TKey.
 */
namespace GenericRepository.Core.Interfaces
{
    public interface ISaveableLower<TKey>
    {
        TKey id { get; set; }
    }
}
