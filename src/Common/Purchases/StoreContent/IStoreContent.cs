/*
 * Loads a set of store items and unlocks them one at a time; NoAds is the only content type.
 */
using System.Collections.Generic;

namespace Common.Purchases.StoreContent
{
    public enum StoreContentType
    {
        NoAds,
    }

    public interface IStoreContent
    {
        IEnumerable<IStoreItem> Load();

        void UnlockItem(IStoreItem item);
    }
}
