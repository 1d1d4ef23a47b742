/*
 * Maps a currency code string to a currency object. The HC and SC codes get their own types, and
 * any other code, including an unrecognised one, becomes a real-money currency that carries that
 * code.
 */
namespace Common.Economics
{
    public sealed class EconomicsHelper
    {
        public static ICurrency CreateCurrency(string currencyCode, int initValue)
        {
            if (currencyCode == CurrencyCode.HC.ToString())
            {
                return new HardCurrency(initValue);
            }

            if (currencyCode == CurrencyCode.SC.ToString())
            {
                return new SoftCurrency(initValue);
            }
            
            return new RealMoneyCurrency(currencyCode, initValue);
        }
    }
}
