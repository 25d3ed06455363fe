// Stand-in for the Soomla store SDK (billing, plain stand-in): after Initialize a refresh reports
// the packs with their prices; a purchase answers unpaid, so no purchase event is raised, unless a
// test's own call has set PaymentsAccepted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Soomla.Store
{
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public class VirtualItem
    {
        public string Name, Description, ID;
        public VirtualItem(string name, string description, string itemId) { Name = name; Description = description; ID = itemId; }
    }

    public class PurchaseType { }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;
        public PurchaseWithMarket(string productId, double price)
        {
            // The price text is fixed here as a dollar sign and two decimals; the real MarketItem
            // gets its localized price from the market on refresh.
            MarketItem = new MarketItem { ProductId = productId, MarketPriceAndCurrency = "$" + price.ToString("0.00", CultureInfo.InvariantCulture) };
        }
    }

    public class MarketItem
    {
        public string ProductId;
        public string MarketPriceAndCurrency;
    }

    public class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;
        public PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) { PurchaseType = purchaseType; }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; }
    }

    public class VirtualGood : PurchasableVirtualItem
    {
        public VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    public class VirtualCategory
    {
        public string Name;
        public List<string> GoodItemIds;
        public VirtualCategory(string name, List<string> goodItemIds) { Name = name; GoodItemIds = goodItemIds; }
    }

    public static class StoreEvents
    {
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action<List<MarketItem>> OnMarketItemsRefreshFinished;

        internal static void Clear() { OnMarketPurchase = null; OnMarketItemsRefreshFinished = null; }
        internal static void RefreshFinished(List<MarketItem> items) { if (OnMarketItemsRefreshFinished != null) OnMarketItemsRefreshFinished(items); }
        internal static void Purchased(PurchasableVirtualItem item, string payload) { if (OnMarketPurchase != null) OnMarketPurchase(item, payload, new Dictionary<string, string>()); }
    }

    // The store lives on an object of the scene, which reports a refresh on the frame after it is asked.
    public class SoomlaStore : MonoBehaviour
    {
        static SoomlaStore s_store;
        IStoreAssets m_assets;
        bool m_refreshPending;
        public static bool PaymentsAccepted;

        public static bool Initialized { get { return s_store != null; } }

        public static void Initialize(IStoreAssets assets)
        {
            // Handlers added to StoreEvents before Initialize are dropped here, while Soomla keeps
            // its event subscribers.
            StoreEvents.Clear();
            s_store = new GameObject("SoomlaStore").AddComponent<SoomlaStore>();
            s_store.m_assets = assets;
            s_store.m_refreshPending = true;
        }

        public static void RefreshInventory() { s_store.m_refreshPending = true; }

        public static void BuyMarketItem(string productId, string payload)
        {
            // Only currency packs are searched, so a virtual good's product id buys nothing here;
            // the real store looks the product id up among all its market items.
            PurchasableVirtualItem item = s_store.m_assets.GetCurrencyPacks().FirstOrDefault(p => ((PurchaseWithMarket)p.PurchaseType).MarketItem.ProductId == productId);
            Debug.Log("Store: buy " + productId + (PaymentsAccepted ? ": paid" : ": unpaid"));
            if (item != null && PaymentsAccepted) StoreEvents.Purchased(item, payload);
        }

        void Update()
        {
            if (!m_refreshPending) return;
            m_refreshPending = false;
            StoreEvents.RefreshFinished(m_assets.GetCurrencyPacks().Select(p => ((PurchaseWithMarket)p.PurchaseType).MarketItem).ToList());
        }
    }
}
