/*
 * Exercises the shop: buying and equipping cosmetics with credits, ship looks, real-money items
 * and bundles, level packs and upgrades, and the Popup and InfoBox dialogs. Short properties reach
 * the shared player data, the PlayFab controller, cosmetic lookup and the session account, and
 * Shop builds a small shop scene with two tiles, the item popup, a preview rocket and the Popup.
 * Most tests seed currency on both the local data and the account, trigger an action, wait with
 * Engine.RunUntil for the popup message, then check both sides agree. Messages clear themselves
 * within about two seconds, hence the 2.1 s runs between purchases.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PlayFab.StandIn;
using SVGImporter;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Each property re-reads its static on every access, so it follows whatever instance the
    /// current boot created.
    /// </summary>
    static PlayerData Pd => Storage.st.pd;
    static PlayFabController Pf => PlayFabController.playfab_control;
    static CosmeticItem Cos(string id) => ShopItem.FindItem(id);
    static PlayFab.StandIn.Player Acc => PlayFabServer.Session;
    /// <summary>
    /// The popup lives on an Image object, which tests later check for being disabled; one frame
    /// lets it start before use.
    /// </summary>
    static Popup Pop()
    {
        Popup p = Fill(New<Image>("Popup").gameObject.AddComponent<Popup>());
        Engine.Frame();
        return p;
    }

    /// <summary>
    /// Preview ships serve as the shop's rocket; the ship-look test compares them with normal
    /// ships.
    /// </summary>
    static Player Ship(bool preview)
    {
        Player p = Ship(Vector2.zero);
        p.is_preview = preview;
        return p;
    }

    static ShopItem Tile(string id)
    {
        // The tile name and its item id are the same string, such as "sk002".
        ShopItem t = Fill(New<ShopItem>(id));
        t.pf_item_id = id;
        return t;
    }

    // The Shop scene: tiles sk001/sk002 (sk002 selected), the item popup, the preview rocket, the Popup.
    static ShopController Shop()
    {
        // The root stays inactive while fields are wired, so Unity runs the components' Awake and
        // OnEnable only when it is activated with everything set.
        GameObject go = new GameObject("Shop");
        go.SetActive(false);
        ShopController sc = go.AddComponent<ShopController>();
        sc.rocket = Ship(true).transform;
        // The assignment inside the list makes the second tile both items[1] and the selected
        // item.
        sc.items = new List<ShopItem> { Tile("sk001"), (sc.selected_item = Tile("sk002")) };
        sc.shop_specific = new List<GameObject>();
        CIPopup ci = sc.ci_popup = Fill(New<CIPopup>());
        // Both popup buttons get an EventTrigger and an SVGImage because the equip test reads them
        // to see the button disabled and dimmed.
        foreach (RectTransform b in new[] { ci.buy_button, ci.equip_button })
        {
            b.gameObject.AddComponent<EventTrigger>();
            b.gameObject.AddComponent<SVGImage>();
        }
        go.SetActive(true);
        Pop();
        // A short run lets the shop finish starting before tests act on it.
        Engine.Run(0.1f);
        return sc;
    }

    static RMItem Rm(Item i)
    {
        // Setup binds the item before any price or name is asked for.
        RMItem r = Fill(New<RMItem>());
        r.Setup(i);
        return r;
    }

    [Fact]
    public void BuyingACosmeticWithCredits()
    {
        Assert.True(Boot());
        var ci = Shop().ci_popup;
        var sk2 = Cos("sk002");
        // Opening with sk002 shows its price of 1000 credits.
        ci.Open(sk2);
        Assert.Equal("1000", ci.item_price.text);

        // With no credits the purchase stops at a message and nothing reaches the account.
        ci.Purchase();
        Assert.Equal("Not Enough Credits", Popup.p.msg.text);
        Engine.Run(2.1f);
        Assert.False(Acc.HasItem("sk002"));

        // Credits are set on the account and the local data alike; 1500 - 1000 leaves 500 on both
        // sides.
        Acc.Currency["CR"] = Pd.currency = 1500;
        ci.Purchase();
        Assert.Equal("Purchasing...", Popup.p.title.text);
        Assert.True(Engine.RunUntil(() => Popup.p.msg.text != "", 2));
        Assert.True(Popup.p.msg.text == "Successful Purchase!" && Acc.HasItem("sk002") && sk2.is_owned && sk2.is_equipped);
        Assert.Equal((500, 500), (Pd.currency, Acc.Currency["CR"]));
        Assert.False(ci.buy_button.gameObject.activeSelf);
        Engine.Run(2.1f);
        Assert.False(Popup.p.GetComponent<Image>().enabled);

        // Marking the controller logged out turns a purchase into a reconnect: the popup shows the
        // connecting title, then "Connected", and credits stay at 500.
        Pf.logged_in = false;
        ci.Purchase();
        Assert.Equal("Attempting to connect...", Popup.p.title.text);
        Assert.True(Engine.RunUntil(() => Pf.logged_in, 2));
        Engine.Run(0.1f);
        Assert.Equal(("Connected", 500), (Popup.p.msg.text, Acc.Currency["CR"]));

        // Close clears the open state and highlight at once but leaves the object active; it is
        // deactivated within 0.3 s.
        ci.Close();
        Assert.False(ci.is_open || ShopController.sc.selected_item.highlight.activeSelf || !ci.gameObject.activeSelf);
        Engine.Run(0.3f);
        Assert.False(ci.gameObject.activeSelf);
    }

    [Fact]
    public void EquippingAnOwnedCosmetic()
    {
        Assert.True(Boot());
        var sc = Shop();
        var ci = sc.ci_popup;
        var sk2 = Cos("sk002");
        // Equip is expected to save sk002 as the skin, move both marks to its tile, clear sk001,
        // and disable the equip trigger, the button fading to alpha 0.3.
        sk2.is_owned = true;
        ci.Equip(sk2);
        Assert.Same(sk2, Pd.equippedSkin);
        Assert.True(sc.items[1].equipped_mark.activeSelf && sc.items[1].owned_mark.activeSelf);
        Assert.False(Cos("sk001").is_equipped || sc.items[0].equipped_mark.activeSelf || ci.equip_button.GetComponent<EventTrigger>().enabled);
        Engine.Run(0.3f);
        Assert.Equal(0.3f, ci.equip_button.GetComponent<SVGImage>().color.a, 3);

        // With sk002 owned, UpdatePurchased must hide buy and bring the equip button back.
        ci.equip_button.gameObject.SetActive(false);
        ci.UpdatePurchased();
        Assert.True(!ci.buy_button.gameObject.activeSelf && ci.equip_button.gameObject.activeSelf);
    }

    [Fact]
    public void ShipLooksFromEquippedItemsPreviewAndSkinStatistic()
    {
        Assert.True(Boot());
        // The skin and trail equipped through player data decide how a new ship looks; the trail
        // name carries Unity's "(Clone)", so it is an instantiated copy, and it starts inactive.
        Pd.SetCosOwnedEquipped("sk002");
        Pd.SetCosOwnedEquipped("tp002");
        Player a = Ship(false);
        Engine.Frame();
        Assert.Equal("sk002 tp002(Clone)", a.skin_r.vectorGraphics.name + " " + a.trailPkTransform.name);
        Assert.False(a.trailRen == null || a.trailPkTransform.gameObject.activeSelf);

        // With nothing equipped the ship falls back to sk001 and tp001 and writes them back as
        // equipped.
        Pd.shipList.ForEach(s => s.is_equipped = false);
        Pd.trailList.ForEach(t => t.is_equipped = false);
        Player b = Ship(false);
        Engine.Frame();
        Assert.Equal("sk001 tp001(Clone)", b.skin_r.vectorGraphics.name + " " + b.trailPkTransform.name);
        Assert.Equal("sk001 tp001", Pd.equippedSkin.pf_item_id + " " + Pd.equippedTrailPkg.pf_item_id);

        var sc = Shop();
        Player p = sc.rocket.GetComponent<Player>();
        Assert.Equal("tp001(Clone)", p.visuals.transform.GetChild(0).name);
        // With a shop-only TrailOptions named tp002 registered and tp002 marked pack-exclusive,
        // Preview is expected to leave one visuals child whose TrailOptions sits at scale 0.5.
        sc.shop_specific.Add(New<TrailOptions>("tp002").gameObject);
        Cos("tp002").is_pack_exclusive = true;
        // RemoveEquipped clears the skin before the preview is applied.
        p.RemoveEquipped();
        Assert.Null(p.skin_r.vectorGraphics);
        p.Preview(Cos("sk002"), Cos("tp002"));
        Engine.Frame();
        Assert.Equal("sk002", p.skin_r.vectorGraphics.name);
        Transform t = p.visuals.transform.GetChild(0);
        Assert.Equal((1, 0.5f), (p.visuals.transform.childCount, t.GetComponent<TrailOptions>().transform.localScale.x));

        // The skin id is mirrored to the account as statistic SkinID, 2 for sk002.
        Pf.UpdateSkin("sk002");
        Assert.True(Engine.RunUntil(() => Acc.GetStatistic("SkinID") == 2, 2));
    }

    [Fact]
    public void RealMoneyStoreItemPricesAndPurchases()
    {
        // Starts from the boot scene; before the store has loaded, a price reads "--".
        BootScene.Load(false);
        RMItem r = Rm(new Item { pf_item_id = "cb001", name = "6000" });
        r.UpdateItemPrice();
        Assert.Equal("--", r.price.text);
        // Allows up to 30 s for the boot scene to hand over and login to finish.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name != BootScene.Name && BootScene.LoginFinished(), 30));

        New<ShopPopup>();
        Popup pop = Pop();
        // cb000 is priced first; cb001 is then expected to show $4.99 and +19%, and its 6000 with
        // a group separator as 6,000.
        Rm(new Item { pf_item_id = "cb000", name = "1000" }).UpdateItemPrice();
        r = Rm(new Item { pf_item_id = "cb001", name = "6000" });
        r.UpdateItemPrice();
        r.UpdateItemName(6000);
        Assert.Equal("$4.99 +19% 6,000", r.price.text + " " + r.percentage.text + " " + r.name.text);
        // A single item keeps its name whatever amount is passed.
        RMItem single = Rm(new SingleItem { pf_item_id = "dc001", name = "Double" });
        single.UpdateItemName(5);
        Assert.Equal("Double", single.name.text);
        // Hide deactivates the item within 0.1 s; Show brings it back with the fader transparent.
        r.Hide();
        Engine.Run(0.1f);
        Assert.False(r.gameObject.activeSelf);
        r.Show();
        Engine.Run(0.2f);
        Assert.True(r.gameObject.activeSelf && r.fader.color.a == 0);

        // This purchase is unpaid, so it fails with no credits granted and the popup closes within
        // two seconds.
        r.Purchase();
        Engine.Run(0.1f);
        Assert.Equal(("Purchase Failed!", 0), (pop.msg.text, Acc.Currency["CR"]));
        Engine.Run(2f);
        Assert.False(pop.popupActive);

        // The next purchase is paid and grants 6000 credits locally and on the account.
        StandInStore.MarkNextPurchasePaid();
        r.Purchase();
        Assert.True(Engine.RunUntil(() => Pd.currency == 6000, 2));
        Assert.Equal(("Successful Purchase!", 6000), (pop.msg.text, Acc.Currency["CR"]));

        // PurchaseEventArgs has a non-public constructor, so reflection builds one for the already
        // used cb001 product; validating it again must leave credits at 6000 while dc001 and da001
        // end up on the account and both flags set.
        Product used = UnityIAPManager.unityiap_manager.controller.products.WithID("cb001");
        PurchaseEventArgs again = (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { used }, null);
        Pf.ValidatePurchase(again, "Google", "rmPurchase");
        Assert.True(Engine.RunUntil(() => Acc.HasItem("dc001") && Acc.HasItem("da001"), 2));
        Assert.True(Pd.twocreditsIAP && Pd.adsIAP && Acc.Currency["CR"] == 6000);
    }

    [Fact]
    public void DoubleCreditsPurchaseTurnsOnDoubleCreditsAndAdsOff()
    {
        Assert.True(Boot());
        // Buying dc001 also grants da001; waiting on da001 covers both, after which the panel
        // shows its owned badge and hides buy.
        DoubleCredits dc = Fill(New<DoubleCredits>());
        dc.buy_button.SetActive(true);
        StandInStore.MarkNextPurchasePaid();
        Rm(new SingleItem { pf_item_id = "dc001" }).Purchase();
        Assert.True(Engine.RunUntil(() => Acc.HasItem("da001"), 2));
        Assert.True(Acc.HasItem("dc001") && Pd.twocreditsIAP && Pd.adsIAP && dc.owned_badge.activeSelf && !dc.buy_button.activeSelf);
    }

    [Fact]
    public void BundlePanelBadgeOpenPagingCloseAndPurchaseResult()
    {
        Assert.True(Boot(false));
        InfoBox ib = Fill(New<InfoBox>());
        TopBarMenu tbm = New<TopBarMenu>();
        tbm.panels = new List<RectTransform> { New<RectTransform>() };
        TopBar tb = New<Canvas>().gameObject.AddComponent<TopBar>();
        tb.bundles_canvas = New<Canvas>();
        BundlePanel bp = Fill(New<BundlePanel>());
        // The badge starts collapsed and is expected to grow to full height once the packs exist.
        bp.notif_rect.localScale = Vector3.zero;
        foreach (string id in new[] { "cb001", "gb001" })
        {
            RMPack p = Fill(New<RMPack>());
            p.pf_item_id = id;
            bp.packs.Add(p);
        }
        Engine.Run(0.3f);
        Assert.Equal(1f, bp.notif_rect.localScale.y);

        // While the server is unreachable, opening only reports "No Connection" and sets nothing
        // up.
        bp.Open();
        Engine.Run(0.6f);
        Assert.Equal("No Connection", ib.msg.text);
        Assert.False(bp.is_open || bp.has_setup);
        ib.Close();

        PlayFabServer.Reachable = true;
        Pf.LoginWithDeviceID(true);
        Assert.True(Engine.RunUntil(BootScene.LoginFinished, 5));
        // Once logged in, Open fills prices right away; after 1 s the panel is open on the first
        // pack, sets the notification flag, hides the top bar panel and brings the bundles canvas
        // to sort order 1.
        bp.Open();
        Assert.Equal("$4.99", bp.packs[0].price.text);
        Engine.Run(1f);
        Assert.True(bp.is_open && bp.packs[0].displayed && bp.backing.enabled && Controller.c.bundleNotification && tb.bundles_canvas.sortingOrder == 1);
        Assert.False(tbm.panels[0].gameObject.activeSelf || bp.notif_rect.localScale.y > 0);

        // With two packs, previous from the first wraps to the second and next wraps back.
        bp.DisplayPreviousPack();
        Engine.Run(0.6f);
        Assert.True(bp.packs[1].displayed && !bp.packs[0].displayed);
        bp.DisplayNextPack();
        Engine.Run(0.6f);
        Assert.True(bp.packs[0].displayed && !bp.packs[1].displayed);

        bp.Close();
        Engine.Run(0.6f);
        Assert.False(bp.is_open || bp.backing.enabled || bp.packs[0].displayed);
        // After the panel has been opened, the badge stays hidden even when asked to show.
        bp.ShowNotification();
        Engine.Run(0.3f);
        Assert.Equal(0f, bp.notif_rect.localScale.y);

        // A panel already set up does not rewrite prices on reopening, so "x" survives.
        bp.packs[0].price.text = "x";
        bp.Open();
        Engine.Run(1f);
        Assert.Equal(("x", 1), (bp.packs[0].price.text, tb.bundles_canvas.sortingOrder)); // in front on every open
        // A purchase click for a pack closes the panel.
        UnityIAPManager.unityiap_manager.OnPurchaseClicked("cb001");
        Engine.Run(1f);
        Assert.False(bp.is_open);
    }

    [Fact]
    public void LevelPackButtonShowsTitlePriceAndDescription()
    {
        // Titles come from the pack id; lp021, for one, is expected as "Magnets I".
        New<LocalizationController>();
        BuyLevelPackButton b = Fill(New<BuyLevelPackButton>());
        b.transform.localScale = Vector3.zero;
        var titles = new Dictionary<string, string> { { "lp001", "Portals I" }, { "lp002", "Portals II" }, { "lp021", "Magnets I" }, { "lp022", "Magnets II" } };
        foreach (var t in titles)
        {
            b.UpdateButton(new LevelPack { pf_item_id = t.Key, price = 50 });
            Assert.Equal(t.Value, b.title.text);
        }
        // Only the last pack's price and description are checked; the button then grows to full
        // scale and Hide shrinks it to zero.
        Assert.Equal("50 Unlock 12 levels", b.price.text + " " + b.desc.text);
        Engine.Run(0.2f);
        Assert.Equal(1f, b.transform.localScale.y);
        b.Hide();
        Engine.Run(0.2f);
        Assert.Equal(0f, b.transform.localScale.y);
    }

    [Fact]
    public void PopupShowsEachMessageAndClosesItself()
    {
        Assert.True(Boot());
        Shop();
        Popup p = Popup.p;

        // Open shows the purchasing title with the fade; OpenAndConnect swaps in the connecting
        // title.
        p.Open();
        Assert.True(p.popupActive && p.black_fade.enabled && p.title.text == "Purchasing...");
        p.OpenAndConnect();
        Assert.Equal("Attempting to connect...", p.title.text);
        // ShowMessage with a failure is expected to show "Purchase Failed" without the mark and to
        // equip the owned sk002.
        Cos("sk002").is_owned = true;
        p.ShowMessage("Purchase failed!");
        Assert.True(p.msg.text == "Purchase Failed" && Cos("sk002").is_equipped);
        // After 2.1 s the popup has closed itself and emptied both texts.
        Engine.Run(2.1f);
        Assert.False(p.popupActive || p.black_fade.enabled);
        Assert.Equal("", p.msg.text + p.title.text);

        p.RMSuccess();
        Assert.Equal("Successful Purchase!", p.msg.text);
        Engine.Run(2.1f);
        Assert.False(p.popupActive || p.GetComponent<Image>().enabled);
        p.RMFailed();
        Assert.Equal("Error Purchase Failed!", p.title.text + " " + p.msg.text);
        Engine.Run(2.1f);
        p.DisplayNotEnoughGems();
        Assert.Equal("Not Enough Gems", p.msg.text);
        Engine.Run(2.1f);

        // The level pack and powerup variants map their input to their own texts.
        p.ShowMessageLevelPack("Purchase failed!");
        Assert.Equal("Purchase Failed!", p.msg.text);
        p.ShowMessagePowerup("Connected!");
        Assert.Equal("Connected", p.msg.text);
        p.Close();
        Assert.False(p.popupActive || p.msg.text != "");

        Color32 c1 = new Color32(1, 2, 3, 255), c2 = new Color32(4, 5, 6, 255);
        p.ChangeColors(c1, c2);
        Assert.Equal(((Color)c1, (Color)c2), (p.backImg.color, p.fillImg.color));
    }

    [Fact]
    public void TappingATileSelectsItThenOpensTheItemOrEquipsIt()
    {
        Assert.True(Boot());
        var sc = Shop();
        ShopItem sk1 = sc.items[0], sk2 = sc.items[1];
        // At start sk001 is owned and equipped and sk002 is not; tapping unowned sk002 highlights
        // it and opens the item popup, even though that object was inactive.
        Assert.True(sk1.owned_mark.activeSelf && sk1.equipped_mark.activeSelf && !sk2.owned_mark.activeSelf);
        sc.ci_popup.gameObject.SetActive(false);
        sk2.Select();
        Assert.True(sk2.highlight.activeSelf && sc.ci_popup.is_open && sc.ci_popup.gameObject.activeSelf);
        Assert.Equal((sk2, "1000"), (sc.selected_item, sc.ci_popup.item_price.text));
        // Once sk002 is owned, selecting it again after moving the selection away equips it: the
        // skin is saved, the rocket shows it, and sk001 loses its highlight and mark.
        Cos("sk002").is_owned = true;
        sk1.Select();
        sk2.Select();
        Assert.False(sk1.highlight.activeSelf || sk1.equipped_mark.activeSelf);
        Assert.Equal((Cos("sk002"), "sk002", true), (Pd.equippedSkin, Player.p.skin_r.vectorGraphics.name, sk2.equipped_mark.activeSelf));
    }

    [Fact]
    public void BuyingALevelPackWithGemsOpensItsLevels()
    {
        // Registers Robin under this device's id before boot.
        PlayFabServer.AddPlayer("Robin", SystemInfo.deviceUniqueIdentifier);
        Assert.True(Boot(false));
        PlayFabServer.Reachable = true;
        Popup pop = Pop();
        LevelPack pack = Pd.levelPackList.Find(l => l.pf_item_id == "lp002");
        BuyLevelPackButton b = Fill(New<BuyLevelPackButton>());
        b.UpdateButton(pack);
        // The first purchase ends at "Connected" rather than a sale; the second reports missing
        // gems.
        b.Purchase();
        Assert.True(Engine.RunUntil(() => pop.msg.text == "Connected", 2));
        Engine.Run(2.1f);
        b.Purchase();
        Assert.Equal("Not Enough Gems", pop.msg.text);
        Engine.Run(2.1f);
        // With 60 gems the pack costs 50, leaving 10 on both sides.
        Acc.Currency["GE"] = Pd.gems = 60;
        b.Purchase();
        Assert.True(Engine.RunUntil(() => pop.msg.text == "Successful Purchase!", 2));
        Assert.Equal((10, 10, true, true), (Acc.Currency["GE"], Pd.gems, Acc.HasItem("lp002"), pack.is_owned));

        // The component is added to an inactive object so its Awake does not run; OpenNextLevel
        // from P12 must now load P13.
        GameObject g = new GameObject("LevelEnd");
        g.SetActive(false);
        Controller.c.current_level = Storage.st.FindLevel("P12");
        g.AddComponent<ScoreController>().OpenNextLevel();
        Engine.Frame();
        Assert.Equal("P13", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BuyingAnUpgradeWithCreditsEquipsItAndFillsItsSlider()
    {
        Assert.True(Boot());
        Popup pop = Pop();
        UpgradePanel up = Fill(New<UpgradePanel>());
        // Both sliders start at half; buying upgrade 0 for 500 of 600 credits fills only the first
        // and equips up001 as the speed upgrade.
        up.sliders.AddRange(new[] { New<Slider>(), New<Slider>() });
        Engine.Frame();
        Assert.Equal((0.5f, 0.5f), (up.sliders[0].value, up.sliders[1].value));
        up.Purchase(0);
        Assert.Equal("Not Enough Credits", pop.msg.text);
        Engine.Run(2.1f);
        Acc.Currency["CR"] = Pd.currency = 600;
        up.Purchase(0);
        Assert.True(Engine.RunUntil(() => pop.msg.text == "Successful Purchase!", 2));
        Assert.Equal((100, 100, 1f, 0.5f), (Acc.Currency["CR"], Pd.currency, up.sliders[0].value, up.sliders[1].value));
        Assert.Equal("up001", Pd.equippedUpgrades.Find(u => u.upgrade_type == Upgrade.UPGRADE_TYPE.SPEED).pf_item_id);
    }

    [Fact]
    public void InfoBoxOpensConfirmsDeclinesAndCloses()
    {
        InfoBox ib = Fill(New<InfoBox>());
        Engine.Frame();
        int c = 0, d = 0;
        InfoBox.InputAction ca = () => c++, da = () => d++;
        // These are static events, so the handlers are removed in finally to keep them from firing
        // in other tests.
        InfoBox.confirm += ca; InfoBox.decline += da;
        try
        {
            ib.Open("m", "t", false);
            // A second Open while one is showing is ignored, so "m" stays and the first call's
            // false leaves the confirm button at zero width.
            ib.Open("other", "x", true);
            Engine.Run(0.6f);
            Assert.True(ib.is_open && ib.backing.enabled && ib.msg.text == "m" && ib.confirm_button.localScale.x == 0);
            // Confirm fires the confirm event once and closes the box, ready again after 0.4 s.
            ib.Confirm();
            Assert.Equal(1, c);
            Engine.Run(0.4f);
            Assert.True(ib.ready && !ib.is_open && !ib.backing.enabled && ib.msg.text == "");

            ib.Open("q", "t", true);
            // Declining before the open finishes does nothing; afterwards the decline button is
            // full width and a decline counts.
            ib.Decline();
            Assert.Equal(0, d);
            Engine.Run(0.6f);
            Assert.Equal(1f, ib.decline_button.localScale.x);
            ib.Decline();
            Assert.Equal((1, 1), (c, d));
            Engine.Run(0.4f);

            ib.Open("m", "t", false);
            Engine.Run(0.6f);
            ib.Close();
            Engine.Run(0.4f);
            Assert.True(ib.ready && !ib.is_open);
        }
        finally
        {
            InfoBox.confirm -= ca; InfoBox.decline -= da;
        }
    }

    [Fact]
    public void CatalogListsAndServerGrants()
    {
        Assert.True(Boot());
        // Both catalog lists are returned at once and filled later: the virtual one is still empty
        // right after the call.
        var vc = Pf.GetVCCatalog();
        var rm = Pf.GetRMCatalog();
        Assert.Empty(vc);
        Assert.True(Engine.RunUntil(() => rm.Count > 0, 2));
        Assert.True(vc.Count == 13 && vc.TrueForAll(i => i.ItemClass == "cosmeticItem"));
        // The real-money ids are expected in exactly this order.
        Assert.Equal("cb000 cb001 gb000 gb001 dc001 da001", string.Join(" ", rm.ConvertAll(i => i.ItemId)));

        // got stays null until the reward event fires, so waiting on it covers both outcomes.
        bool? got = null;
        PlayFabController.PlayFabSquadReward h = ok => got = ok;
        PlayFabController.SquadRewardCollected += h;
        try
        {
            Acc.Currency["CR"] = 800;
            // Granting tp002 for 800 credits reports true and owns and equips it; sk002 for 1
            // reports false and stays unowned.
            Pf.FreeVirtual(PlayFabController.VCURRENCY.CR, "tp002", 800);
            Assert.True(Engine.RunUntil(() => got != null, 2));
            Assert.True(got.Value && Cos("tp002").is_owned && Cos("tp002").is_equipped);
            got = null;
            Pf.FreeVirtual(PlayFabController.VCURRENCY.CR, "sk002", 1);
            Assert.True(Engine.RunUntil(() => got != null, 2));
            Assert.False(got.Value || Cos("sk002").is_owned);
        }
        finally
        {
            PlayFabController.SquadRewardCollected -= h;
        }
    }
}
