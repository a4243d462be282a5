/*
 * An ecommerce customer identified by an integer id, as returned by UserService.
 */
namespace Melvalio.Poco.Models.Inventory
{
    public class EcomCustomer
    {
        public int Id { get; set; }
    }
}
