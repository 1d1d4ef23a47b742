/*
 * Holds a store item's identifier, which is set once by the constructor.
 */
namespace Common.Purchases
{
    public sealed class StoreItemInfo
    {
        public StoreItemInfo(string itemId)
        {
            ItemId = itemId;
        }

        public string ItemId { get; private set; }
    }
}
