/*
 * Product kinds: Points, Product, Edition, Subscription and Slc.
 */
namespace FenviTra.Shared.Models
{
    public enum ProductType
    {
        Points,
        Product,
        Edition,
        Subscription,
        Slc
    }
}
