/*
 * Holds a country's code and its display name, both given at construction.
 */
namespace MelveLor
{
	public class CountryBraroLin
	{
		public string countryName = string.Empty;

		public string countryCode = string.Empty;

		public CountryBraroLin(string code, string name)
		{
			countryName = name;
			countryCode = code;
		}
	}
}
