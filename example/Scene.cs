// The engine's part that Unity would do: builds the scene in code as the scene file would hold it,
// turns typed lines into the player's taps, runs the frames and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using P = DataBase.partWeapon;

public static class Scene
{
    /// <summary>
    /// These are the eleven attachment parts. Each weapon gets a child object named after each one
    /// and a partList entry, in this order.
    /// </summary>
    private static readonly P[] parts =
    {
        P.mod_grip_01, P.mod_grip_02, P.mod_grip_04, P.mod_launcher_01, P.mod_laser_01, P.mod_laser_02,
        P.mod_scope_01, P.mod_scope_02, P.mod_scope_03, P.mod_suppressor_01, P.mod_suppressor_02
    };

    /// <summary>
    /// These four start locked on every weapon, and the other parts start open.
    /// </summary>
    private static readonly P[] lockedParts = {P.mod_grip_02, P.mod_launcher_01, P.mod_scope_03, P.mod_suppressor_02};

    /// <summary>
    /// Order matters here. Reset drops the previous scene, and both holders start inactive, so no
    /// script's Awake or OnEnable runs while its fields are still being filled. The prefabs holder
    /// is never activated, so its templates never wake and neither Look nor Do ever finds them.
    /// </summary>
    public static Game Load(int chooseItem)
    {
        Engine.Reset();
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var root = new GameObject("Scene");
        root.SetActive(false);

        var game = Add<Game>("Game", root.transform);
        game.ui = game.gameObject.AddComponent<UI>();
        game.ui.chooseItem = chooseItem;
        // Each name must be a public field of UI. For a name UI lacks, GetField returns null and
        // SetValue throws. Each sound is its own child of the Game object, so a play is noted
        // under that name.
        foreach (var s in new[] {"clickSnd", "clickCamoSnd", "clickPartSnd", "clickBackSnd", "clickLaserSnd"})
        {
            typeof(UI).GetField(s).SetValue(game.ui, Add<AudioSource>(s, game.transform));
        }
        game.db = game.gameObject.AddComponent<DataBase>();
        // Every value of the part enum gets a price of 100 plus 50 times its numeric value, so
        // value 3 costs 250.
        game.db.castList = Enum.GetValues<P>().Select(p => new DataBase.Cast {part = p, cast = 100 + 50 * (int) p}).ToList();
        game.preferences = game.gameObject.AddComponent<Preferences>();

        var canvas = Obj("Canvas", root.transform).transform;
        var bm = game.buildMode = Add<BuildMode>("BuildMode", root.transform);
        var fm = game.fireMode = Add<FireMode>("FireMode", root.transform);
        bm.game = fm.game = game;

        // The coin text sits on a child of the coin button, and tapping that button asks BuildMode
        // for popup 1.
        bm.coinText = Add<Text>("coinText", Btn("coinBtn", canvas, () => bm.ShowPopup(1)).transform);
        bm.leftBtnPadObj = Obj("leftBtnPad", canvas);
        Btn("camoShowBtn", bm.leftBtnPadObj.transform, bm.camoShowBtn);
        Btn("partShowBtn", bm.leftBtnPadObj.transform, bm.partShowBtn);
        bm.downBtnPadObj = Obj("downBtnPad", canvas);
        // Camo passes 0 and part passes 1 as the index that its arrows and scrollbar hand back to
        // BuildMode. The returned transform is where that pad's items go, and for parts it is
        // stored in two fields.
        bm.contentCamoTrans = Pad(bm, "Camo", 0, canvas, out bm.camoPadTrans, out bm.leftCamoBtn, out bm.rightCamoBtn, out bm.scrollCamo, bm.backCamoBtn);
        bm.contentPartTrans = bm.partContentPadTrans =
            Pad(bm, "Part", 1, canvas, out bm.partPadTrans, out bm.leftPartBtn, out bm.rightPartBtn, out bm.scrollPart, bm.backPartBtn);
        bm.leftRightSpriteList = Art("left_off", "left_on", "right_off", "right_on");
        bm.startSetPartList = new List<Weapon.SetPart> {new Weapon.SetPart {namePart = P.mod_stock}};
        bm.setPartList = new List<Weapon.SetPart>();
        bm.itemList = new List<Item>();

        // The item template lives under the inactive prefabs holder, and its button has no click
        // of its own. Its price text is the lock image's first child, which the loop below reaches
        // by GetChild(0).
        var itemBtn = Btn("Item", prefabs.transform, null);
        var item = itemBtn.gameObject.AddComponent<Item>();
        item.itemBtn = itemBtn;
        item.text = Add<Text>("text", itemBtn.transform);
        item.selectedImage = Add<Image>("selected", itemBtn.transform);
        item.lockImage = Add<Image>("lock", itemBtn.transform);
        item.lockImage.enabled = false;
        Add<Text>("price", item.lockImage.transform).gameObject.SetActive(false);
        bm.itemPrefab = item.gameObject;
        bm.camoItemList = new List<Item>();
        // Instantiate points each copy's text, button and images at the copy's own children, so
        // the settings below change only that copy.
        for (var i = 0; i < 12; i++)
        {
            var camo = Object.Instantiate(bm.itemPrefab).GetComponent<Item>();
            camo.name = "Camo_" + i;
            camo.transform.SetParent(bm.contentCamoTrans);
            camo.text.text = "camo_" + i;
            camo.lockImage.transform.GetChild(0).GetComponent<Text>().text = "500";
            // This copies the counter on each pass. Without it, every lambda would capture the one
            // loop variable i, and each camo button would pass 12.
            var num = i;
            camo.itemBtn.onClick.AddListener(() => bm.camoBtnClick(num));
            bm.camoItemList.Add(camo);
        }

        // The popup starts hidden, and its close button only hides it again. The ok and ads
        // buttons get no click here.
        var popup = game.rxPopupMoney = Add<RxPopupMoney>("popup", canvas);
        popup.gameObject.SetActive(false);
        popup.message2Text = Add<Text>("message2Text", popup.transform);
        popup.okBtn2 = Btn("okBtn2", popup.transform, null);
        popup.adsBtn = Btn("adsBtn", popup.transform, null);
        Btn("closeBtn", popup.transform, () => popup.gameObject.SetActive(false));

        var down = bm.downBtnPadObj.transform;
        // The fire controls sit on the down pad, so hiding that pad hides them from Do and Look.
        // The screen button fires through its trigger's press and release, not a click.
        fm.reloadBtn = Btn("reloadBtn", down, fm.btnReload);
        fm.lightBtn = Btn("lightBtn", down, fm.btnLight);
        fm.laserBtn = Btn("laserBtn", down, fm.btnLaser);
        fm.vibroBtn = Btn("vibroBtn", down, fm.btnVibro);
        fm.ammoText = Add<Text>("ammoText", down);
        fm.ammoAllText = Add<Text>("ammoAllText", down);
        fm.screenBtn = Btn("screenBtn", canvas, null);
        var fireArea = fm.screenBtn.gameObject.AddComponent<EventTrigger>();
        fireArea.pointerDown.AddListener(fm.btnDownShot);
        fireArea.pointerUp.AddListener(fm.btnUpShot);
        fm.lightSprite = Art("light_off", "light_on");
        fm.laserSprite = Art("laser_off", "laser_on");
        fm.vibroSprite = Art("vibro_off", "vibro_on");
        fm.isLaser = new BoolReactiveProperty();
        fm.isLight = new BoolReactiveProperty();
        fm.isVibro = new BoolReactiveProperty();
        fm.ammoCurrent = new IntReactiveProperty();
        // The bullet template carries a Rigidbody, so Look prints the velocity of its copies.
        fm.bulletPrefab = Add<Rigidbody>("Bullet", prefabs.transform).gameObject;
        foreach (var n in new[] {"h", "r", "s"})
        {
            Obj(n, fm.bulletPrefab.transform).SetActive(false);
        }

        game.weaponList = new List<Weapon>();
        // Weapon i gets ammo 5 + i, and timeShot 0.1 for indices 5 to 8 or 0.4 otherwise. For
        // example, weapon 6 gets 11 at 0.1, and weapon 9 gets 14 at 0.4.
        for (var i = 0; i < 10; i++)
        {
            var w = Add<Weapon>("Weapon_" + i, Obj("Holder_" + i, root.transform).transform);
            w.ammo = 5 + i;
            w.timeShot = i > 4 && i < 9 ? 0.1f : 0.4f;
            var body = Add<CamoItem>("body", w.transform);
            body.gameObject.AddComponent<SpriteRenderer>();
            body.camo = Enumerable.Range(0, 12).Select(c => Art("camo_" + c)[0]).ToList();
            // Camos 3, 7 and 11 start locked, since only they give c % 4 == 3.
            w.lockCamoList = Enumerable.Range(0, 12).Select(c => c % 4 == 3).ToList();
            w.magTrans = Obj("mag", w.transform).transform;
            w.endMagPosition = new Vector3(0, -1, 0);
            w.triggerTrans = Obj("trigger", w.transform).transform;
            w.endTriggerPosition = new Vector3(-0.05f, 0, 0);
            w.endTriggerAngle = new Vector3(0, 0, 20);
            w.sliderTrans = Obj("slider", w.transform).transform;
            w.endSliderPosition = new Vector3(-0.3f, 0, 0);
            w.endRecoilPosition = new Vector3(-0.2f, 0.1f, 0);
            w.endRecoilAngle = new Vector3(0, 0, 10);
            w.bulletPlaceTrans = Obj("bulletPlace", w.transform).transform;
            w.bulletPlaceTrans.localPosition = new Vector3(0.2f, 0.3f, 0);
            Obj("explDefault", w.transform).transform.localPosition = new Vector3(1, 0.2f, 0);
            w.particle = Add<ParticleSystem>("particle", w.transform);
            w.shotSndList = new List<AudioSource> {Add<AudioSource>("shot_1", w.transform), Add<AudioSource>("shot_2", w.transform)};
            w.insertSndList = new List<AudioSource> {Add<AudioSource>("insert", w.transform)};
            w.magoutSnd = Add<AudioSource>("magout", w.transform);
            w.maginSnd = Add<AudioSource>("magin", w.transform);
            w.reloadSnd = Add<AudioSource>("reload", w.transform);
            w.sliderSnd = Add<AudioSource>("slide", w.transform);
            w.partList = parts.Select(p => new Weapon.SetPart {namePart = p, isLock = lockedParts.Contains(p)}).ToList();
            foreach (var p in parts)
            {
                var part = Add<CamoItem>(p.ToString(), w.transform);
                part.gameObject.AddComponent<SpriteRenderer>();
                // Every part shares the body's list itself, so one list serves the body and all
                // eleven parts.
                part.camo = body.camo;
            }
            // Find looks only at direct children, so this depends on the part objects created just
            // above under the names from p.ToString().
            var mod = Obj("MOD", w.transform.Find("mod_laser_01")).transform;
            Obj("laser", mod);
            Obj("light", mod);
            Obj("explosionPoint", w.transform.Find("mod_suppressor_01")).transform.localPosition = new Vector3(1.6f, 0.2f, 0);
            game.weaponList.Add(w);
        }

        // Activating root runs Awake and OnEnable down the whole tree. The short Run then gives
        // the frame loop its first frames, where each Start is called.
        root.SetActive(true);
        Engine.Run(0.05f);
        return game;
    }

    /// <summary>
    /// The arrows and the scrollbar report t to BuildMode, and the scrollbar's own value is
    /// dropped.
    /// </summary>
    private static Transform Pad(BuildMode bm, string kind, int t, Transform canvas, out Transform pad, out Button left,
        out Button right, out Scrollbar scroll, Action back)
    {
        pad = Obj(kind.ToLower() + "Pad", canvas).transform;
        left = Btn("left" + kind + "Btn", pad, () => bm.btnLeft(t));
        right = Btn("right" + kind + "Btn", pad, () => bm.btnRight(t));
        scroll = Add<Scrollbar>("scroll" + kind, pad);
        scroll.onValueChanged.AddListener(_ => bm.changeScroll(t));
        Btn("back" + kind + "Btn", pad, back);
        return Obj("content" + kind, pad).transform;
    }

    private static GameObject Obj(string name, Transform parent)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent);
        return g;
    }

    private static T Add<T>(string name, Transform parent) where T : Component, new() => Obj(name, parent).AddComponent<T>();

    /// <summary>
    /// A null click adds nothing to the event, so such a button does nothing until a listener is
    /// added later.
    /// </summary>
    private static Button Btn(string name, Transform parent, Action click)
    {
        var button = Add<Button>(name, parent);
        button.image = button.gameObject.AddComponent<Image>();
        button.onClick.AddListener(click);
        return button;
    }

    private static List<Sprite> Art(params string[] names) => names.Select(n => new Sprite {name = n}).ToList();

    // One typed line: click, press or release NAME, wait SECONDS, or look.
    public static string Do(string line)
    {
        // Splitting into at most two pieces keeps any spaces inside a name. The name is empty when
        // the line has only one word.
        var words = line.Trim().Split(' ', 2);
        var name = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "look":
                return Look();
            // The invariant culture makes 0.5 parse whatever the locale. A wait without a valid
            // number falls through to the unknown-line reply.
            case "wait" when float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                Engine.Run(seconds);
                return "";
            case "click":
                // Only buttons active in the hierarchy are found, and the first match by name
                // wins. A hidden pad's buttons therefore answer as not on the screen.
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
                if (!button) return "no button " + name + " on the screen\n";
                if (!button.interactable) return name + " is not interactable\n";
                button.onClick.Invoke();
                return "";
            case "press":
            case "release":
                // This calls the trigger's listeners directly, and only an active object with an
                // EventTrigger, such as screenBtn, can be held.
                var trigger = Object.FindObjectsOfType<EventTrigger>().FirstOrDefault(b => b.name == name);
                if (!trigger) return "nothing to hold at " + name + "\n";
                (words[0] == "press" ? trigger.pointerDown : trigger.pointerUp).Invoke();
                return "";
            default:
                return "unknown line: " + line + " (click NAME, press NAME, release NAME, wait SECONDS, look)\n";
        }
    }

    // Every active object, indented under its parent, with what a player sees on it; then what played.
    public static string Look()
    {
        var screen = new StringBuilder();
        foreach (var g in Engine.roots.Where(g => g.activeInHierarchy))
        {
            Print(g.transform, "", screen);
        }
        // Clearing after printing makes each look report only what played since the previous look,
        // or since Load.
        screen.AppendLine("played: " + string.Join(", ", Engine.played));
        Engine.played.Clear();
        return screen.ToString();
    }

    private static void Print(Transform t, string indent, StringBuilder screen)
    {
        screen.Append(indent + t.name);
        // Zero positions and angles are left out. Other values print rounded to two decimals, as
        // in (1.6, 0.2, 0).
        if (t.localPosition != Vector3.zero) screen.Append(" at " + t.localPosition);
        if (t.localEulerAngles != Vector3.zero) screen.Append(" angles " + t.localEulerAngles);
        var text = t.GetComponent<Text>();
        if (text) screen.Append(" \"" + text.text + "\"");
        var image = t.GetComponent<Image>();
        if (image) screen.Append(" [" + (image.sprite ? image.sprite.name + " " : "") + (image.enabled ? "shown]" : "hidden]"));
        var sprite = t.GetComponent<SpriteRenderer>();
        if (sprite) screen.Append(" sprite " + (sprite.sprite ? sprite.sprite.name : "none"));
        var button = t.GetComponent<Button>();
        if (button) screen.Append(button.interactable ? " (button)" : " (button off)");
        var body = t.GetComponent<Rigidbody>();
        if (body) screen.Append(" flying " + body.velocity);
        screen.AppendLine();
        // A child that is inactive itself is skipped with its whole subtree.
        for (var i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf) Print(t.GetChild(i), indent + "  ", screen);
        }
    }
}
