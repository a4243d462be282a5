namespace GenericRepository.Core.Interfaces
{
    /// <summary>
    /// TKey is left unconstrained, so any key type is allowed.
    /// </summary>
    public interface ISaveable<TKey>
    {
        /// <summary>
        /// The Database Id of the Model
        /// </summary>
        TKey Id { get; set; }
    }
}
