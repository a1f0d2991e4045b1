/*
 * Eight catalog sort orders: name, price, currency or custom, each ascending or descending.
 */
namespace zenmetor.Telbeto
{
	public enum CatalogSort
	{
		NAME_ASC,
		NAME_DESC,
		PRICE_ASC,
		PRICE_DESC,
		CURRENCY_ASC,
		CURRENCY_DESC,
		CUSTOM_ASC,
		CUSTOM_DESC
	}
}
