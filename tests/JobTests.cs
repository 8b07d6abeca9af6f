// One test for each thing the player does, then the rules they rest on, all through the example's scene,
// its clock and its taps. The engine stand-in is one world: tests run one at a time.
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game through Scene.Load, text commands to Scene.Do and the log from Scene.Look, then
/// checks the objects the game exposes and what PlayerPrefs holds. Start loads one weapon and plays
/// a script, and the helpers below read the weapon picked by game.ui.chooseItem. A restart is shown
/// as Engine.Quit followed by a new Start, so the second run reads only what the first one saved.
/// Waits before taps set when things happen, so the order of lines in a script matters.
/// </summary>
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so prefs are wiped before every test and each run
    /// looks like a first launch unless the test writes keys first.
    /// </summary>
    public JobTests() => PlayerPrefs.DeleteAll();

    private static Game Start(int weapon, params string[] lines)
    {
        var game = Scene.Load(weapon);
        Play(lines);
        return game;
    }

    private static void Play(params string[] lines)
    {
        // Every command but "look" must answer with an empty string, and "look" must answer with
        // text, so a command the scene rejects fails the test at that step.
        foreach (var line in lines) Assert.Equal(line == "look", Scene.Do(line) != "");
    }

    /// <summary>
    /// Indexes the saved list by the weapon the UI has chosen, so it follows whatever weapon Start
    /// loaded.
    /// </summary>
    private static DataWeapon Data(Game game) => game.buildMode.dataSave.weaponDataList[game.ui.chooseItem];
    private static GameObject Part(Game game, string name) => game.buildMode.VFindGameObject(game.weaponList[game.ui.chooseItem].transform, name);
    /// <summary>
    /// Reads the sprite name from the first SpriteRenderer among the weapon's children, which the
    /// tests treat as the weapon's camo.
    /// </summary>
    private static string Camo(Game game) => game.weaponList[game.ui.chooseItem].GetComponentsInChildren<SpriteRenderer>()[0].sprite.name;
    /// <summary>
    /// Null means the popup is closed, which is what Assert.Null checks after a purchase or an ad.
    /// </summary>
    private static string Popup(Game game) => game.rxPopupMoney.gameObject.activeSelf ? game.rxPopupMoney.message2Text.text : null;

    [Fact]
    public void StartShowsOnlyTheChosenWeaponAndItsAmmo()
    {
        var game = Start(7, "wait 0.05");
        // Each weapon sits under its own holder, and only holder 7 of the ten may be active.
        Assert.Equal(new[] {7}, Enumerable.Range(0, 10).Where(i => game.weaponList[i].transform.parent.gameObject.activeSelf));
        Assert.Equal("12", game.fireMode.ammoText.text);
        Assert.Equal("/ 12", game.fireMode.ammoAllText.text);
        Assert.Equal("camo_0", Camo(game));
    }

    [Fact]
    public void FirstLaunchTakesLocksFromTheWeaponAndASecondStartFindsWhatWasBoughtAndChosen()
    {
        // An old "money" string is turned into coins on first launch, 900 here.
        PlayerPrefs.SetString("money", "900");
        var game = Start(2, "wait 0.05");
        Assert.Equal(900, game.COIN.Value);
        Assert.Equal(new[] {"mod_grip_02", "mod_launcher_01", "mod_scope_03", "mod_suppressor_02"}, Data(game).lockPart);
        Assert.Equal(new[] {3, 7, 11}, Data(game).lockCamo);
        // Buys camo 3 for 500, wears camo 1 and fits scope 01 before quitting.
        Play("click camoShowBtn", "click Camo_3", "click okBtn2", "click Camo_1", "click backCamoBtn", "click partShowBtn", "click mod_scope_01");
        Engine.Quit();

        game = Start(2, "wait 0.05");
        // 900 minus the 500 camo leaves 400, and camo 3 has left the locks.
        Assert.Equal(400, game.COIN.Value);
        Assert.Equal(new[] {7, 11}, Data(game).lockCamo);
        Assert.Equal("camo_1", Camo(game));
        Assert.True(Part(game, "mod_scope_01").activeSelf);
    }

    [Fact]
    public void FirstLaunchKeepsTheCoinsWhenTheOldMoneyIsNotANumber()
    {
        PlayerPrefs.SetString("money", "lots");
        PlayerPrefs.SetInt("coin", 120);
        // "lots" does not parse, so the stored coin count of 120 stays.
        Assert.Equal(120, Start(0, "wait 0.05").COIN.Value);
    }

    [Fact]
    public void CoinsAreShownKeptAndFoundAtTheNextStart()
    {
        var game = Start(0, "wait 0.05");
        // Setting the value is enough: the label and the "coin" pref change with no further call.
        game.COIN.Value = 250;
        Assert.Equal("250", game.buildMode.coinText.text);
        Assert.Equal(250, PlayerPrefs.GetInt("coin"));
        Engine.Quit();
        Assert.Equal("250", Start(0, "wait 0.05").buildMode.coinText.text);
    }

    [Fact]
    public void PickingAFreeCamoPaintsTheWeaponAndMovesTheMark()
    {
        var game = Start(1, "wait 0.05", "click camoShowBtn", "click Camo_2");
        Assert.Equal("camo_2", Camo(game));
        // Exactly one camo cell carries the mark, and the locked cells stay 3, 7 and 11.
        Assert.Equal(new[] {2}, Enumerable.Range(0, 12).Where(i => game.buildMode.camoItemList[i].selectedImage.enabled));
        Assert.Equal(new[] {3, 7, 11}, Enumerable.Range(0, 12).Where(i => game.buildMode.camoItemList[i].lockImage.enabled));
        Play("click backCamoBtn");
        Assert.False(game.buildMode.camoPadTrans.gameObject.activeSelf);
        Play("click partShowBtn", "click mod_grip_01");
        // A part fitted after the camo change is painted with the current camo.
        Assert.Equal("camo_2", Part(game, "mod_grip_01").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void BuyingALockedCamoTakes500CoinsOrSaysHowManyAreMissing()
    {
        var game = Start(0, "wait 0.05");
        game.COIN.Value = 600;
        Play("click camoShowBtn", "click Camo_3");
        Assert.Equal("Buy the selected item?", Popup(game));
        Play("click okBtn2");
        // 600 minus 500 leaves 100.
        Assert.Equal(100, game.COIN.Value);
        Assert.Null(Popup(game));
        Assert.False(game.buildMode.camoItemList[3].lockImage.enabled);

        Play("click Camo_7");
        // Camo 7 also costs 500, so 500 − 100 = 400 are missing, and the buy button is hidden.
        Assert.Equal("To buy an item, there is not enough 400.\nView ads and get 300 coins?", Popup(game));
        Assert.False(game.rxPopupMoney.okBtn2.gameObject.activeSelf);
        // The camo is not bought, so the weapon keeps camo_0.
        Assert.Equal("camo_0", Camo(game));
    }

    [Fact]
    public void PartListShowsDefaultAndTheWeaponsPartsAndFitsAndRemovesAFreePart()
    {
        var game = Start(3, "wait 0.05", "click partShowBtn");
        var items = game.buildMode.itemList;
        // DEFAULT comes first, followed by weapon 3's twelve parts in list order.
        Assert.Equal("DEFAULT V-GRIP H-GRIP FL-GRIP TG-LAUNCHER CM SYS-03 CM SYS-07 RDS-02 DOT-SC AG-SC PCB-SUP SLNC-06G",
            string.Join(" ", items.Select(i => i.text.text)));
        // Prices are read from the text child of each shown lock, in list order.
        Assert.Equal("250 800 950 1100", string.Join(" ", items.Where(i => i.lockImage.enabled)
            .Select(i => i.lockImage.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text)));

        Play("click mod_grip_01");
        Assert.True(Part(game, "mod_grip_01").activeSelf);
        Assert.True(items.First(i => i.name == "mod_grip_01").selectedImage.enabled);
        Play("click mod_grip_01");
        Assert.False(Part(game, "mod_grip_01").activeSelf);
    }

    [Fact]
    public void PartRulesReplaceTheSameKindAndKeepExclusivePartsApart()
    {
        var game = Start(0, "wait 0.05", "click partShowBtn");
        game.COIN.Value = 800;
        // The purchase takes all 800 coins, scope 02 replaces scope 01, and the last click fits
        // the launcher after the scope.
        Play("click mod_launcher_01", "click okBtn2", "click mod_scope_01", "click mod_scope_02", "click mod_launcher_01");
        Assert.Equal(new[] {"mod_scope_02", "mod_launcher_01"}, Data(game).equipPart);
        Play("click mod_grip_01");
        // Grip and launcher exclude each other, so the grip takes the launcher's slot.
        Assert.Equal(new[] {"mod_scope_02", "mod_grip_01"}, Data(game).equipPart);
        Play("click mod_launcher_01");
        Assert.Equal(new[] {"mod_scope_02", "mod_launcher_01"}, Data(game).equipPart);
        Play("click mod_laser_01", "click mod_grip_04");
        // Grip 04 pushes out laser 01, and laser 01's object is hidden too.
        Assert.Equal(new[] {"mod_scope_02", "mod_grip_04"}, Data(game).equipPart);
        Assert.False(Part(game, "mod_laser_01").activeSelf);
        Play("click mod_laser_02");
        Assert.Equal(new[] {"mod_scope_02", "mod_laser_02"}, Data(game).equipPart);
        // After mod_stock no part is fitted and the scope object is hidden.
        Play("click mod_stock");
        Assert.Empty(Data(game).equipPart);
        Assert.False(Part(game, "mod_scope_02").activeSelf);
    }

    [Fact]
    public void BuyingALockedPartTakesItsPriceOrOffersAnAd()
    {
        var game = Start(0, "wait 0.05", "click partShowBtn");
        game.COIN.Value = 1000;
        Play("click mod_launcher_01");
        Assert.Equal("Buy the selected item?", Popup(game));
        Play("click okBtn2");
        // The launcher costs 800, so 1000 − 800 = 200.
        Assert.Equal(200, game.COIN.Value);
        Assert.DoesNotContain("mod_launcher_01", Data(game).lockPart);
        Assert.False(game.buildMode.itemList.First(i => i.name == "mod_launcher_01").lockImage.enabled);

        Play("click mod_suppressor_02");
        // Suppressor 02 costs 1100, and 1100 − 200 = 900 are missing.
        Assert.Equal("To buy an item, there is not enough 900.\nView ads and get 300 coins?", Popup(game));
        Play("click adsBtn");
        Assert.Equal(500, game.COIN.Value);
        // The ad adds 300 (200 + 300 = 500) but does not buy the part.
        Assert.Contains("mod_suppressor_02", Data(game).lockPart);
    }

    [Fact]
    public void WatchingAnAdGives300CoinsInTheSystemLanguage()
    {
        var game = Start(0, "wait 0.05", "click coinBtn");
        Assert.Equal("View ads and get 300 coins?", Popup(game));
        Assert.False(game.rxPopupMoney.okBtn2.gameObject.activeSelf);
        Play("click adsBtn");
        Assert.Null(Popup(game));
        Assert.Equal("300", game.buildMode.coinText.text);

        var culture = CultureInfo.CurrentUICulture;
        // The popup text follows CurrentUICulture, and the finally restores it because every test
        // shares one process-wide world.
        CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
        try
        {
            Play("click coinBtn");
            Assert.Equal("Посмотреть рекламу и получить 300 монет?", Popup(game));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void ArrowsScrollTheListsByAPageAndTurnOffAtTheEnds()
    {
        var game = Start(0, "wait 0.05", "click camoShowBtn", "click rightCamoBtn");
        var bm = game.buildMode;
        // One page to the right leaves the camo bar at 5/7, and a second press stops at 1, where
        // the right arrow turns off.
        Assert.Equal(5f / 7f, bm.scrollCamo.value, 3);
        Assert.Equal("left_on", bm.leftCamoBtn.image.sprite.name);
        Play("click rightCamoBtn");
        Assert.Equal(1f, bm.scrollCamo.value);
        Assert.False(bm.rightCamoBtn.interactable);
        Assert.Equal("right_off", bm.rightCamoBtn.image.sprite.name);

        Play("click backCamoBtn", "click partShowBtn", "click rightPartBtn");
        Assert.Equal(5f / 6f, bm.scrollPart.value, 3);
        Play("click leftPartBtn");
        // Going back one page from 5/6 reaches the start, where the left arrow turns off.
        Assert.False(bm.leftPartBtn.interactable);
    }

    [Fact]
    public void AShotSpendsARoundMovesTheGunAndThrowsAShell()
    {
        var game = Start(0, "wait 2", "look", "press screenBtn", "release screenBtn");
        var holder = game.weaponList[0].transform.parent;
        // Single fails unless exactly one Rigidbody exists, and here that body is the thrown
        // shell.
        var shell = Object.FindObjectsOfType<Rigidbody>().Single();
        // Weapon 0 holds 5 rounds, so one shot leaves 4.
        Assert.Equal("4", game.fireMode.ammoText.text);
        Assert.NotEqual(Vector3.zero, shell.velocity);
        Play("wait 0.05");
        Assert.NotEqual(Vector3.zero, holder.localPosition);
        Assert.NotEqual(Vector3.zero, game.weaponList[0].triggerTrans.localPosition);
        var look = Scene.Look();
        Assert.Contains("particle particle at (1, 0.2, 0), sound shot_", look);
        // Prefs were cleared, so vibration is off and no "vibrate" line is logged.
        Assert.DoesNotContain("vibrate", look);
        Play("wait 2.5");
        // The shell object tests false once it has been destroyed.
        Assert.False(shell);
        // Gun and trigger come back to rest before 2.5 s have passed.
        Assert.Equal(Vector3.zero, holder.localPosition);
        Assert.Equal(Vector3.zero, game.weaponList[0].triggerTrans.localPosition);
    }

    [Fact]
    public void TheMuzzleIsAtTheSuppressorsEndWhenOneIsFitted()
    {
        Start(0, "wait 0.05", "click partShowBtn", "click mod_suppressor_01", "click backPartBtn", "wait 2", "look", "press screenBtn");
        // A fitted suppressor moves the flash from x = 1 to x = 1.6.
        Assert.Contains("particle particle at (1.6, 0.2, 0)", Scene.Look());
    }

    [Fact]
    public void EachWeaponTypeThrowsItsShell()
    {
        foreach (var (weapon, shell) in new[] {(0, "h"), (4, "s"), (9, "r")})
        {
            Start(weapon, "wait 2", "press screenBtn");
            var bullet = Object.FindObjectsOfType<Rigidbody>().Single().transform;
            // The shell has children h, r and s, and exactly the one for this weapon type must be
            // active.
            Assert.Equal(shell, string.Concat("hrs".Where(c => bullet.Find(c.ToString()).gameObject.activeSelf)));
        }
    }

    [Fact]
    public void AnAutomaticWeaponFiresEveryTimeShotUntilReleased()
    {
        // The count is read 0.5 s after release, so any shot after release would lower it.
        var game = Start(5, "wait 2", "press screenBtn", "wait 0.35", "release screenBtn", "wait 0.5");
        Assert.Equal("6", game.fireMode.ammoText.text);
    }

    [Fact]
    public void ReloadRefillsAt04AndIsReadyAt13()
    {
        // The press during the reload is ignored, and the ammo stays 4 with the reload button off.
        var game = Start(0, "wait 2", "press screenBtn", "wait 0.45", "click reloadBtn", "press screenBtn");
        Assert.False(game.fireMode.reloadBtn.interactable);
        Assert.Equal("4", game.fireMode.ammoText.text);
        Play("wait 0.45");
        // The magazine is full again 0.9 s into the reload, but firing stays blocked.
        Assert.Equal("5", game.fireMode.ammoText.text);
        Assert.False(game.fireMode.isReady);
        Play("wait 0.9");
        Assert.True(game.fireMode.reloadBtn.interactable);
        // The log must show the three reload sounds in this order.
        Assert.Contains("sound magout, sound magin, sound slide", Scene.Look());
    }

    [Fact]
    public void AnEmptyWeaponReloadsByItself()
    {
        var game = Start(0, "wait 2");
        // Five shots 0.45 s apart empty weapon 0, and the weapon is not ready afterwards.
        for (var i = 0; i < 5; i++) Play("press screenBtn", "wait 0.45");
        Assert.False(game.fireMode.isReady);
        // Pressing while empty starts a reload, and after 1.5 s the weapon is full and ready.
        Play("press screenBtn", "wait 1.5");
        Assert.Equal("5", game.fireMode.ammoText.text);
        Assert.True(game.fireMode.isReady);
    }

    [Fact]
    public void LightLaserAndVibrationSwitchesAndHiddenWithoutAMod()
    {
        var game = Start(4, "wait 2", "click lightBtn", "click laserBtn", "click vibroBtn", "press screenBtn");
        var fm = game.fireMode;
        Assert.Equal("light_on laser_on vibro_on", string.Join(" ", fm.lightBtn.image.sprite.name, fm.laserBtn.image.sprite.name, fm.vibroBtn.image.sprite.name));
        Assert.True(Part(game, "light").activeSelf && Part(game, "laser").activeSelf);
        Assert.True(Preferences.vibrationEnabled.Value);
        // With vibration on, each shot logs one 75 ms vibration.
        Assert.Contains("vibrate 75 ms", Scene.Look());
        Play("click laserBtn");
        Assert.False(Part(game, "laser").activeSelf);

        // With the MOD object destroyed, leaving the part screen must hide the light and laser
        // switches.
        Object.Destroy(Part(game, "MOD"));
        Play("click partShowBtn", "click backPartBtn", "wait 0.05");
        Assert.False(fm.laserBtn.gameObject.activeSelf || fm.lightBtn.gameObject.activeSelf);
    }
}
