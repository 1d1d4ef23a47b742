/*
 * A currency balance with a string code and an integer amount. It can be increased or decreased
 * and has a Changed event.
 */
using System;

namespace Common.Economics
{
    public interface ICurrency
    {
        event Action Changed;

        string CurrencyCode { get; }

        int Current { get; }

        void Increase(int increaseValue);

        void Decrease(int decreaseValue);
    }
}
