/*
 * Tests the shop panels on a save at the Games chapter. It covers opening and closing them along
 * with SHOP_OPEN, the gem and heart balances on their texts, potion packs paid with gems, gem
 * packs through the store, the video pack, and the upgrade and out-of-potions panels. While
 * SHOP_OPEN is set, taps must not reach the dexterity game, which the test sees by comparing the x
 * of the up-blue dot before and after a tap. Gem packs go through UnityPurchasing, which declines
 * unless paysForTests is set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    static ShopManager shop { get { return GM.gm.shopm; } }

    [Fact]
    public void ShopPanelsShowTheBalanceAndKeepTapsFromTheGameWhileOpen()
    {
        Play.StartAt("Games", before: () => PlayerPrefs.SetInt("GEMS", 7));
        Play.Click("Shop", "OnShopHearthOpenClick");
        Assert.True(shop.SHOP_OPEN && shop._panelShopHearth.activeSelf);
        Assert.Equal("7", GM.gm.sm.textGemsShopHearth.text);
        Assert.Equal(PlayerPrefs.GetInt("HEARTHS").ToString(), GM.gm.sm.textHearthsShopHearth.text);
        Play.Click("Shop", "OnShopHearthCloseClick");
        Assert.False(shop.SHOP_OPEN || shop._panelShopHearth.activeSelf);
        Play.Click("Shop", "OnShopGemOpenClick");
        Assert.True(shop.SHOP_OPEN && shop._panelShopGem.activeSelf);
        Play.Click("Shop", "OnShopGemCloseClick");
        Assert.False(shop.SHOP_OPEN || shop._panelShopGem.activeSelf);

        Play.Click("Settings", "OnPracticeModeClick");
        Play.Click("MiniGames", "OnPracticeGameClick", "3");
        Play.Click("ButtonStartDexGame");
        Play.Until(() => GM.gm.dexterityGameManager.isStarted);
        // The bottom-nav shop opens during a running round. A tap while it is open leaves
        // dotUpBlue where it was, and the same tap after closing moves it.
        Play.Click("Shop", "OnShopGemOpenBottomNavClick");
        Assert.Equal("7", GM.gm.sm.textGemsShopGemBottomNav.text);
        float upBlue = GM.gm.dexterityGameManager.dotUpBlue.position.x;
        Input.Tap(new Vector2(10, 10));
        Play.Frames(.1f, .02f);
        Assert.Equal(upBlue, GM.gm.dexterityGameManager.dotUpBlue.position.x);
        Play.Click("Shop", "OnShopGemCloseBottomNavClick");
        Assert.False(shop.SHOP_OPEN);
        Input.Tap(new Vector2(10, 10));
        Play.Frames(.1f, .02f);
        Assert.NotEqual(upBlue, GM.gm.dexterityGameManager.dotUpBlue.position.x);
    }

    [Fact]
    public void PotionPacksAreBoughtWithGemsOrShowTheSmallestGemPackThatCovers()
    {
        Play.StartAt("Games", before: () => PlayerPrefs.SetInt("GEMS", 30));
        int hearts = PlayerPrefs.GetInt("HEARTHS");
        Play.Click("Shop", "OnShopHearthOpenClick");
        // Pack 2 costs 25 gems for 15 hearts: 30 gems down to 5.
        Play.Click("Shop", "OnPotionPack2Click");
        Assert.Equal(5, PlayerPrefs.GetInt("GEMS"));
        Assert.Equal(hearts + 15, PlayerPrefs.GetInt("HEARTHS"));
        Assert.True(shop._panelShopSuccess.activeSelf && shop.successPotionPack2.activeSelf && !shop.successPotionPack1.activeSelf);
        // Over a second of frames the success text counts up to the new heart total.
        Play.Frames(1f, .02f);
        Assert.Equal("x" + (hearts + 15), shop.textNowPotion.text);
        Play.Click("Shop", "CloseSuccessShop");
        Assert.True(shop.SHOP_OPEN);

        // Pack 3 is 55 gems short of the 5 left, so it costs 60; the smallest gem pack that covers
        // that is pack 2, not pack 1.
        Play.Click("Shop", "OnPotionPack3Click");
        Assert.True(shop._panelShopNotEnough.activeSelf);
        Assert.Equal(55, shop.delta);
        Assert.True(shop.justEnoughPack2.activeSelf && !shop.justEnoughPack1.activeSelf);
        // When the heart shop was open behind it, closing the not-enough panel keeps SHOP_OPEN.
        // When the pack is bought straight from the game, closing the panel clears SHOP_OPEN.
        Play.Click("Shop", "OnShopNotEnoughCloseClick");
        Assert.True(shop.SHOP_OPEN);
        Play.Click("Shop", "OnShopHearthCloseClick");
        Play.Click("Shop", "OnPotionPack3Click");
        Play.Click("Shop", "OnShopNotEnoughCloseClick");
        Assert.False(shop.SHOP_OPEN);
    }

    [Fact]
    public void GemPacksGoThroughTheStoreWhichDeclinesUnlessATestPays()
    {
        Play.StartAt("Games", before: () => PlayerPrefs.SetInt("GEMS", 3));
        Play.Click("Shop", "OnShopGemOpenClick");
        Play.Click("Shop", "BuyGemPack4");
        // When declined, the balance stays at 3, no success panel opens and the failure is logged.
        Assert.Equal(3, PlayerPrefs.GetInt("GEMS"));
        Assert.False(shop._panelShopSuccess.activeSelf);
        Assert.Contains("Purchase of gem_pack_4 failed: PaymentDeclined", Play.output.ToString());

        // paysForTests is reset in finally, so a failing click cannot leave it on for later tests.
        UnityPurchasing.paysForTests = true;
        try { Play.Click("Shop", "BuyGemPack4"); }
        finally { UnityPurchasing.paysForTests = false; }
        // Pack 4 adds 700 gems: 3 + 700 = 703, shown on the gem shop text as well.
        Assert.Equal(703, PlayerPrefs.GetInt("GEMS"));
        Assert.True(shop._panelShopSuccess.activeSelf && shop.successGemPack4.activeSelf);
        Assert.Equal("703", GM.gm.sm.textGemsShopGem.text);
    }

    [Fact]
    public void TheVideoPotionPackGivesItsHeartsWhenTheAdIsWatched()
    {
        Play.StartAt("Games");
        int hearts = PlayerPrefs.GetInt("HEARTHS");
        Play.Click("Shop", "OnShopHearthOpenClick");
        Play.Click("Shop", "ShowVideoForPotions");
        // The watched video adds 2 hearts.
        Assert.Equal(hearts + 2, PlayerPrefs.GetInt("HEARTHS"));
        Assert.True(shop.successPotionPackVideo.activeSelf);
    }

    [Fact]
    public void TheUpgradeAndOutOfHeartsPanelsCloseAndLetTapsThrough()
    {
        Play.StartAt("Games");
        // With hearts forced to 0, the potion check followed by the out-of-potions check opens
        // that panel and sets SHOP_OPEN.
        PlayerPrefs.SetInt("HEARTHS", 0);
        GM.gm.cm.CheckCurrentPotions();
        shop.CheckIfPlayerIsOutOfPotions();
        Assert.True(shop.SHOP_OPEN && shop._panelShopOutOfPotions.activeSelf);
        Assert.Equal("0", GM.gm.sm.textHearthsOutofPot.text);
        Play.Click("Shop", "CloseOutOfPotionsButtonClick");
        Assert.False(shop.SHOP_OPEN || shop._panelShopOutOfPotions.activeSelf);

        // The upgrade panel is opened by hand with SHOP_OPEN set; its close handler clears both.
        GM.gm.sm.panelUpgrade.SetActive(true);
        shop.SHOP_OPEN = true;
        Play.Click("Shop", "OnUpgradeCloseButtonClick");
        Assert.False(shop.SHOP_OPEN || GM.gm.sm.panelUpgrade.activeSelf);
    }
}
