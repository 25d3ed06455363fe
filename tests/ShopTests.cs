/*
 * Checks the gold shop: opening and closing it, the store prices, purchases through the store, the
 * reset and unlock packs, and the gold each pack adds. A purchase pays only while
 * SoomlaStore.PaymentsAccepted is set. That test sets it inside try and clears it in finally, so
 * later tests never pay. Restarts on the same prefs show that bought gold is saved.
 */
using Soomla.Store;
using UnityEngine;
using Xunit;

public class ShopTests
{
    static SaveData Save { get { return Singleton<SaveData>.Get(); } }

    [Fact]
    public void OpeningTheShopShowsTheStorePricesAndTheGold()
    {
        Run.StartSaved(42);
        Run.Type("click GoldButton", "wait 0.1");
        string shop = Run.Show("Shop");
        Assert.Contains("ShopGold text=\"42\"", shop);
        Assert.Contains("price1 text=\"$0.99\"", shop);
        Assert.Contains("price4 text=\"$8.99\"", shop);

        Run.Type("click CloseShopButton");
        // Blanking the first price shows that reopening the shop fills the prices in again.
        Singleton<ConfigData>.Get().m_scrShop.GetComponent<ShopMgr>().m_prices[0].text = "";
        Run.Type("click GoldButton", "wait 0.1");
        Assert.Contains("price1 text=\"$0.99\"", Run.Show("Shop"));
    }

    [Fact]
    public void APackIsUnpaidUnlessTheStoreReportsThePurchase()
    {
        string prefs = Run.NewPrefs();
        Run.Start(prefs);
        // With payments refused, clicking pack2 leaves the gold at 0.
        Run.Type("click GoldButton", "wait 0.1", "click pack2");
        Assert.Equal(0, Save.m_money);
        try
        {
            SoomlaStore.PaymentsAccepted = true;
            Run.Type("click pack2", "wait 0.1");
        }
        finally { SoomlaStore.PaymentsAccepted = false; }
        Assert.Equal(320, Save.m_money);
        Assert.Contains("ShopGold text=\"320\"", Run.Show("Shop"));
        // Restarting on the same prefs shows that the 320 gold was saved.
        Run.Start(prefs);
        Assert.Equal(320, Save.m_money);
    }

    [Fact]
    public void TheResetPackClearsProgressAndTheUnlockPackOpensEveryLevel()
    {
        Run.StartSaved(50, 0.9f, 0.6f);
        Save.SetPrizeGiven(0, 2);
        Run.Type("click GoldButton", "click pack6", "click CloseShopButton");
        // Pack6 opens every level, so button29 becomes the last unlocked one.
        Assert.Contains("button29 sprite=lastUnlocked", Run.Show("LevelMenu"));
        Assert.Contains("button28 sprite=unlocked", Run.Show("LevelMenu"));

        // Pack5 wipes progress, stars, gold and paid prize slots, so only level 1 stays open.
        Run.Type("click GoldButton", "click pack5", "click CloseShopButton");
        string menu = Run.Show("LevelMenu");
        Assert.Contains("button1 sprite=lastUnlocked", menu);
        Assert.Contains("button2 sprite=locked", menu);
        Assert.DoesNotContain("stars", menu);
        Assert.Equal(0, Save.m_money);
        Assert.False(Save.IsPrizeGiven(0, 2));
    }

    [Fact]
    public void ClosingTheShopLeavesTheScreenUnderneathAsItWas()
    {
        Run.Start();
        Run.Type("click button1");
        string before = Run.Show("PrePlay");
        Run.Type("click GoldButton", "click CloseShopButton");
        Assert.Null(Engine.Find("Shop"));
        // The second row of the PrePlay dump must match what it was before the shop opened.
        Assert.Equal(before.Split('\n')[1], Run.Show("PrePlay").Split('\n')[1]);
        Assert.NotNull(Engine.Find("LevelMenu"));
    }

    [Fact]
    public void GoldPacksAddTheirGoldAndSave()
    {
        Run.Start();
        ShopMgr shop = Singleton<ConfigData>.Get().m_scrShop.GetComponent<ShopMgr>();
        // Packs 1 to 4 pay 100, 320, 680 and 1200 gold. Each purchase writes m_money to prefs and
        // queues a user sync.
        int[] gold = { 100, 320, 680, 1200 };
        for (int pack = 1; pack <= 4; pack++)
        {
            Save.m_money = 0;
            Singleton<OnlineMgr>.Get().m_actions.Clear();
            shop.GoldBought(pack);
            Assert.Equal(gold[pack - 1], Save.m_money);
            Assert.Equal(gold[pack - 1], PlayerPrefs.GetInt("m_money"));
            Assert.Contains(Singleton<OnlineMgr>.Get().m_actions, a => a.m_action == OnlineMgr.s_onlineAction.e_action.SYNC_USER);
        }
    }
}
