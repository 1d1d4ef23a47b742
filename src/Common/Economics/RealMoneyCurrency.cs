/*
 * A currency that keeps whatever code the caller passes, alongside the initial value given to the
 * base class.
 */
namespace Common.Economics
{
    public sealed class RealMoneyCurrency : Currency
    {
        public RealMoneyCurrency(string currencyCode, int initValue) : base(initValue)
        {
            this.currencyCode = currencyCode;
        }
    }
}
