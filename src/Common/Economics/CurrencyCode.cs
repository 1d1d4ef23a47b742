/*
 * Enumerates currency codes: three short codes plus USD.
 */
namespace Common.Economics
{
    public enum CurrencyCode
    {
        HC,
        SC,
        RM,
        USD
    }
}
