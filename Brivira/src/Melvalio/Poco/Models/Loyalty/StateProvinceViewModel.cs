/*
 * A state or province with id, name and abbreviation, and a country with id and name, as
 * AddressService returns them.
 */
namespace Melvalio.Poco.Models.Loyalty
{
    public class StateProvinceViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
    }

    public class CountryViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
