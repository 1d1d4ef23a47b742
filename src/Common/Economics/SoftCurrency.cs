/*
 * A currency whose code is fixed to SC, set after the base constructor receives the initial value.
 */
namespace Common.Economics
{
    public sealed class SoftCurrency : Currency
    {
        public SoftCurrency(int initValue) : base(initValue)
        {
            currencyCode = CurrencyCode.SC.ToString();
        }
    }
}
