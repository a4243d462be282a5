/*
 * Carries a single code string to be redeemed.
 */
namespace Melvalio.Poco.Models.Catalog
{
    public class CodeRedemptionViewModel
    {
        public string Code { get; set; }
    }
}
