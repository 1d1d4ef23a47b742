using System;

namespace Common.Economics
{
    public abstract class Currency : ICurrency
    {
        public event Action Changed = () => { };

        protected string currencyCode;

        private int current;

        protected Currency(int initValue)
        {
            current = initValue;
        }

        // Explicit, so that CurrencyCode inside the subclasses still names the enum.
        string ICurrency.CurrencyCode
        {
            get { return currencyCode; }
        }

        public int Current
        {
            get { return current; }
        }

        public void Increase(int increaseValue)
        {
            current += increaseValue;
            Changed();
        }

        public void Decrease(int decreaseValue)
        {
            current -= decreaseValue;
            Changed();
        }
    }
}
