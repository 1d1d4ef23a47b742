/*
 * A store item with its info, image, attached currencies, an unlock flag and an upgradable flag.
 * It has a StateChanged event, and SetCurrency attaches a currency.
 */
using System;
using System.Collections.Generic;
using Common.Economics;
using UnityEngine;

namespace Common.Purchases
{
    public interface IStoreItem
    {
        event Action StateChanged;

        IEnumerable<ICurrency> Currencies { get; }

        StoreItemInfo ItemInfo { get; }

        bool Upgradable { get; }

        Sprite ItemImage { get; }

        bool IsUnlocked { get; set; }

        void SetCurrency(ICurrency currency);
    }
}
