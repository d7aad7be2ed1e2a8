/*
 * Drives the Shop scene: buying through the confirmation dialog, refusal for too few coins,
 * upgrade prices up to the cap, the back button's walk through panels and its wait on ads, and
 * store purchases. Shop sets the coins, builds the DebugChat with its Background child before
 * loading the scene, and returns ShopControll.instance after 2 steps. Click presses a button and
 * runs 30 steps; Chat reads the messages back.
 */
using Soomla.Store;
using Soomla.Store.Mine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    // The Shop scene with the given coins, and the chat the intro leaves behind.
    static ShopControll Shop(int coins)
    {
        Scenes.Register();
        GameObject chat = new GameObject("DebugChat");
        new GameObject("Background").transform.SetParent(chat.transform, false);
        chat.AddComponent<DebugChat>();
        MyPlayerPrefs.SetInt("Coins", coins);
        Application.LoadLevel("Shop");
        Host.Run(2);
        return ShopControll.instance;
    }

    static void Click(string name)
    {
        GameObject.Find(name).GetComponent<Button>().onClick.Invoke();
        Host.Run(30);
    }

    static string Chat()
    {
        return GameObject.Find("DebugChat").GetComponentInChildren<Text>().text;
    }

    [Fact]
    public void SkinIsBoughtThroughTheDialogOnlyOnYes()
    {
        Host.Reset();
        ShopControll s = Shop(150);
        Click("Skin1");
        Assert.True(s.dialog.activeSelf);
        Click("No");
        Assert.False(s.dialog.activeSelf);
        // "No" closes the dialog with nothing spent or owned.
        Assert.Equal(150, s.coins);
        Assert.Equal(0, MyPlayerPrefs.GetInt("Skin1"));
        Click("Skin1");
        Click("Yes");
        // "Yes" spends 100 of the 150, owns and selects skin 1, and its label reads Purchased.
        Assert.Equal(50, MyPlayerPrefs.GetInt("Coins"));
        Assert.Equal(1, MyPlayerPrefs.GetInt("Skin1"));
        Assert.Equal(1, MyPlayerPrefs.GetInt("Skin"));
        Assert.Equal("Purchased", s.skins[1].GetComponentInChildren<Text>().text);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void TooFewCoinsKeepsTheOwnedSelection()
    {
        Host.Reset();
        MyPlayerPrefs.SetInt("Weapon1", 1);
        MyPlayerPrefs.SetInt("Weapon", 1);
        ShopControll s = Shop(50);
        Click("Weapon2");
        // With 50 coins no dialog opens: the owned weapon 1 stays selected and marked, and the
        // chat says why.
        Assert.False(s.dialog.activeSelf);
        Assert.Equal(1, MyPlayerPrefs.GetInt("Weapon"));
        Assert.True(s.weapons[1].Find("ImageCurrent").gameObject.activeSelf);
        Assert.Contains("Not enough money!", Chat());
    }

    [Fact]
    public void UpgradePriceRisesByTenUntilMaxedOut()
    {
        Host.Reset();
        ShopControll s = Shop(1000);
        Click("UpgradeDamage");
        Assert.Equal("Upgrade for 30 Coins", s.damage_text.text);
        for (int i = 0; i < 9; i++) Click("UpgradeDamage");
        Assert.Equal("Maxed out", s.damage_text.text);
        // Ten clicks reach level 10 for 540 coins in all; the text then reads Maxed out and the
        // bar is full.
        Assert.Equal(1000 - 540, s.coins);
        Assert.Equal(10, MyPlayerPrefs.GetInt("DamageWeapon0"));
        Assert.Equal(1f, s.damage_image.fillAmount);
    }

    [Fact]
    public void BackWalksTheStatesThenLoadsTheMenu()
    {
        Host.Reset();
        Shop(0);
        RectTransform panel = GameObject.Find("Panel").GetComponent<RectTransform>();
        Click("ButtonWeapons");
        Click("ButtonUpgrades");
        Host.Run(90);
        // After Weapons then Upgrades the panel sits at y 720; Back returns to y 0 at x -2560,
        // then to x 0.
        Assert.Equal(720f, panel.anchoredPosition3D.y, 0);
        Click("LoadLevelManager");
        Host.Run(90);
        Assert.Equal(0f, panel.anchoredPosition3D.y, 0);
        Assert.Equal(-2560f, panel.anchoredPosition3D.x, 0);
        Click("LoadLevelManager");
        Host.Run(90);
        Assert.Equal(0f, panel.anchoredPosition3D.x, 0);
        Click("ShowAdvertisment");
        Assert.True(Ads.will_show);
        Ads.is_showing = true;
        // While an ad is showing Back stays in the Shop; afterwards it loads the menu.
        Click("LoadLevelManager");
        Assert.Equal("Shop", Application.loadedLevelName);
        Ads.is_showing = false;
        Click("LoadLevelManager");
        Assert.Equal("LevelManager", Application.loadedLevelName);
    }

    [Fact]
    public void StorePurchasesCountOnlyWhenTheStoreReportsThemCompleted()
    {
        Host.Reset();
        ShopControll s = Shop(10);
        Click("GetFullVersion");
        Assert.Equal(0, MyPlayerPrefs.GetInt("full_version"));
        // Neither button grants anything by itself; the 100 coins arrive only when the store
        // completes the pack, 10 to 110.
        Click("GetCoins 100");
        Assert.Equal(10, s.coins);
        Assert.Contains("Purchase cancelled!", Chat());
        SoomlaStore.CompletePurchase(SniperAssets.COINS_100_PACK.ItemId);
        Assert.Equal(110, MyPlayerPrefs.GetInt("Coins"));
        Assert.Empty(Host.Errors);
    }
}
