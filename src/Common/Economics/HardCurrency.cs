/*
 * A currency whose code is fixed to HC, set after the base constructor stores the initial value.
 */
namespace Common.Economics
{
    public sealed class HardCurrency : Currency
    {
        public HardCurrency(int initValue) : base(initValue)
        {
            currencyCode = CurrencyCode.HC.ToString();
        }
    }
}
