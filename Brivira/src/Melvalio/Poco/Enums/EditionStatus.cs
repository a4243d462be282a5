/*
 * An edition's status: either Active or Retired.
 */
namespace Melvalio.Poco.Enums
{
    public enum EditionStatus
    {
        Active,
        Retired
    }
}
