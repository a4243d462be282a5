/*
 * Declares AppleReceipt and AppleVerifiedReceiptViewModel, both without members.
 */
namespace Melvalio.Poco.Models.InAppPurchases
{
    public class AppleReceipt
    {
    }

    public class AppleVerifiedReceiptViewModel
    {
    }
}
