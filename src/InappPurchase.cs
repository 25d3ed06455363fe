/*
 * Connects the shop screen to the in-app store library. Start hooks ShopOpened to the shop's open
 * event. The first time the shop opens, the store is initialised with the catalogue in
 * YourStoreAssetsImplementation and the purchase and refresh handlers are attached. Later openings
 * only refresh the inventory. Refresh results set each pack's localized price text on ShopMgr, and
 * a completed purchase credits gold through ShopMgr. Packs are matched by the four id strings
 * shared between the pack array and the catalogue.
 */
using System;
using UnityEngine;
using Soomla.Store;
using System.Collections.Generic;

public class InappPurchase : Singleton<UnityEngine.MonoBehaviour>, IEditorInitialized
{
	[NonSerialized]
    public const string pack1 = "pack1";
	[NonSerialized]
    public const string pack2 = "pack2";
	[NonSerialized]
    public const string pack3 = "pack3";
	[NonSerialized]
    public const string pack4 = "pack4";
	/// <summary>
	/// Indexed 0..3, while ShopMgr uses pack numbers 1..4, so pack[i] pairs with pack number i+1.
	/// </summary>
	[NonSerialized]
    public string[] pack = {pack1 ,pack2 ,pack3 ,pack4};

    public ShopMgr m_shopMgr;

    public void EditorInitialize()
    {
    }

    void Start ()
    {
        m_shopMgr.m_onShopOpen += ShopOpened;
        InitializeSingleton();
    }

    public void BuyPackClicked(int packIndex)
    {
        // packIndex is 1-based, so 1 buys "pack1" and 4 buys "pack4". Any value outside 1..4
        // indexes past the array and throws. The payload is empty.
        SoomlaStore.BuyMarketItem(pack[packIndex - 1], "");
    }

    private void ShopOpened()
    {

        if (!SoomlaStore.Initialized)
        {
            Debug.Log(" initialize ");
            // The handlers are attached only on this first pass, so they are registered once
            // however often the shop opens. Later openings just request a refresh, which ends in
            // onMarketItemsRefreshFinished.
            SoomlaStore.Initialize(new YourStoreAssetsImplementation());
            StoreEvents.OnMarketPurchase += onMarketPurchase;
            StoreEvents.OnMarketItemsRefreshFinished += onMarketItemsRefreshFinished;
        }
        else
        {
            Debug.Log(" already initialized ");
            SoomlaStore.RefreshInventory();
        }

    }


    public void onMarketItemsRefreshFinished(List<MarketItem> items)
    {
        foreach (MarketItem item in items)
        {
            for (int i = 0; i < 4; i++)
            {
                Debug.Log(" item refreshed : " + item.ProductId);
                // An item with product id "pack3" matches at i = 2 and sets the price text of shop
                // pack 3. Unknown ids are skipped.
                if (item.ProductId.Equals(pack[i]))
                {
                    m_shopMgr.UpdateGoldText(i + 1, item.MarketPriceAndCurrency);
                }
            }
        }
    }
    public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        Debug.Log("onMarketPurchase");
        for (int i = 0; i < 4; i++)
        {
            // Matches on the virtual item id rather than the market product id, so each pack's
            // item id must equal its string in pack or the purchase credits nothing.
            if (pvi.ID.Equals(pack[i]))
            {
                m_shopMgr.GoldBought(i + 1);
            }
        }
    }
}

/// <summary>
/// This is the store catalogue passed to the store library on first initialisation. It has one
/// currency, four currency packs, one category with no items, and no goods.
/// </summary>
public class YourStoreAssetsImplementation : IStoreAssets
{
    // Currency
    public static VirtualCurrency PERCUSSION_CURRENCY = new VirtualCurrency(
        "coins",                                        // Item name
        "",                                       // Description
        "currency_percussion"                               // Item id
        );

    /// <summary>
    /// The item id and the market product id are both the "pack1" string. That is what lets
    /// onMarketPurchase and onMarketItemsRefreshFinished map this pack back to shop pack 1.
    /// </summary>
    public static VirtualCurrencyPack PACK1 = new VirtualCurrencyPack(
        "",              // Name
        "",        // Description
        "pack1",                        // Item id
        0,                                              // Number of currencies in the pack
        "currency_percussion",                               // ID of the currency associated with this pack
        new PurchaseWithMarket(InappPurchase.pack1, 0.99)   // Purchase type and value (in dollars)
        );
        
    public static VirtualCurrencyPack PACK2 = new VirtualCurrencyPack(
        "",              
        "",    
        "pack2",               
        0,                                          
        "currency_percussion",                      
        new PurchaseWithMarket(InappPurchase.pack2, 1.99)           
        );
        
    public static VirtualCurrencyPack PACK3 = new VirtualCurrencyPack(
        "",              // Name
        "",        // Description
        "pack3",                        // Item id
        0,                                              // Number of currencies in the pack
        "currency_percussion",                               // ID of the currency associated with this pack
        new PurchaseWithMarket(InappPurchase.pack3, 4.99)
        );

    public static VirtualCurrencyPack PACK4 = new VirtualCurrencyPack(
        "0",              // Name
        "",        // Description
        "pack4",                        // Item id
        0,                                              // Number of currencies in the pack
        "currency_percussion",                               // ID of the currency associated with this pack
        new PurchaseWithMarket(InappPurchase.pack4, 8.99)
        );

    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
        "General", new List<string>(new string[] { })
        );

    public int GetVersion()
    {
        return 0;
    }

    public VirtualCurrency[] GetCurrencies()
    {
        return new VirtualCurrency[] { PERCUSSION_CURRENCY };
    }

    public VirtualGood[] GetGoods()
    {
        return new VirtualGood[] { };
    }

    public VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return new VirtualCurrencyPack[] { PACK1,PACK2,PACK3,PACK4 };
    }

    public VirtualCategory[] GetCategories()
    {
        return new VirtualCategory[] { GENERAL_CATEGORY };
    }
 }
