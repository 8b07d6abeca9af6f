/*
 * Runs the weapon customization screen. It loads or creates save data for every weapon, lets the
 * player apply camouflage skins and toggle attachment parts, and sells locked items for coins
 * through a shared money popup. StartSet runs shortly after the object is enabled and picks the
 * weapon chosen in the UI. It then calls ShowProgress, which hides every part, applies the saved
 * skin and re-activates the equipped parts. Part buttons are rebuilt by creatItem, and their
 * clicks go through addDataPart, which removes conflicting parts before refreshing. The save data
 * is written back to PlayerPrefs whenever the object is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BuildMode : MonoBehaviour
{
    /// <summary>
    /// Shared game object that supplies the weapon list, UI sounds, the money popup, fire mode and
    /// the part database.
    /// </summary>
    public Game game;

    [Header("UI")] public Transform camoPadTrans;
    /// <summary>
    /// Position i in this list stands for skin index i, because ShowCamo compares each position
    /// with the saved skins value and the lockCamo entries.
    /// </summary>
    public List<Item> camoItemList;

    public Transform partPadTrans;
    public Transform partContentPadTrans;
    public GameObject downBtnPadObj;
    public GameObject leftBtnPadObj;
    public Text coinText;
    public Button leftPartBtn;
    public Button rightPartBtn;
    public Button leftCamoBtn;
    public Button rightCamoBtn;
    public Scrollbar scrollCamo;
    public Scrollbar scrollPart;
    public Transform contentCamoTrans;
    public Transform contentPartTrans;

    /// <summary>
    /// Read by changeScroll, so it needs at least four entries: 0 and 1 for the left arrow at the
    /// start and elsewhere, 2 and 3 for the right arrow at the end and elsewhere.
    /// </summary>
    [Header("Ресурсы")] public List<Sprite> leftRightSpriteList;

    [Header("Префабы")] public GameObject itemPrefab;


    /// <summary>
    /// Each entry becomes a button at the head of the part list; clicking any of them clears every
    /// equipped part.
    /// </summary>
    [Header("Настройки")] public List<Weapon.SetPart> startSetPartList;

    /// <summary>
    /// Copy of the current weapon's partList, made in creatItem; button click handlers index into
    /// it by their captured position.
    /// </summary>
    [Header("Параметры")] public List<Weapon.SetPart> setPartList;
    /// <summary>
    /// Part buttons on screen: the startSetPartList buttons first, then one per setPartList entry,
    /// so part i sits at index i + startSetPartList.Count.
    /// </summary>
    public List<Item> itemList;
    public int choosePartNum = 0;
    /// <summary>
    /// Save data for all weapons, indexed in the same order as game.weaponList.
    /// </summary>
    public DataSave dataSave;

    /// <summary>
    /// Index of the weapon being edited; it selects both game.weaponList and
    /// dataSave.weaponDataList entries.
    /// </summary>
    private int weaponNum;
    private Weapon weapon;

    /// <summary>
    /// Holds the OK-button subscription of the pending purchase; it is cleared before each new
    /// purchase subscribes, so one confirmation does not also buy an item chosen earlier.
    /// </summary>
    private CompositeDisposable disposableAds;
    /// <summary>
    /// Holds the ad-result subscriptions made by ShowPopup; cleared at the start of every ShowPopup
    /// call.
    /// </summary>
    private CompositeDisposable disposableAds2;

    /// <summary>
    /// Price of the item on offer; it must be set before ShowPopup, which compares it with the coin
    /// balance.
    /// </summary>
    private int selectedCast = 0;

    private void OnEnable()
    {
        // Deferred by 0.01 seconds instead of being called directly, so StartSet reads
        // game.ui.chooseItem on a later frame than OnEnable.
        Invoke(nameof(StartSet), 0.01f);
    }

    private void OnDisable()
    {
        // Persists skin and part choices every time the screen is closed or deactivated.
        SaveProgress(dataSave);
    }

    public void StartSet()
    {
        weaponNum = game.ui.chooseItem;
        weapon = game.weaponList[weaponNum];

        // A missing "data" key means a first launch: default data is built from each weapon's lock
        // flags and saved at once; otherwise the serialized data is read back.
        if (!PlayerPrefs.HasKey("data"))
            dataSave = FirstLaunchProgress();
        else
            dataSave = LoadProgress();

        ShowProgress();

        // Start with both selection pads closed and only the bottom button bar shown.
        camoPadTrans.gameObject.SetActive(false);
        partPadTrans.gameObject.SetActive(false);
        downBtnPadObj.SetActive(true);

        // Hide every weapon's parent object, then show only the selected one.
        foreach (var g in game.weaponList)
        {
            g.transform.parent.gameObject.SetActive(false);
        }

        weapon.transform.parent.gameObject.SetActive(true);

        // Puts the magazine back at its starting local position when the weapon has one.
        if (weapon.magTrans)
        {
            weapon.magTrans.localPosition = weapon.startMagPosition;
        }
    }

    private void Start()
    {
        disposableAds = new CompositeDisposable();
        disposableAds2 = new CompositeDisposable();

        // Each coin change updates the label and stores the balance under "coin"; AddTo(this) ends
        // the subscription together with this component.
        Game.instance.COIN.Subscribe(x =>
        {
            coinText.text = x.ToString();
            PlayerPrefs.SetInt("coin", x);
        }).AddTo(this);
    }


    /// <summary>
    /// Fills and opens the money popup in one of three modes. With t = 0 it asks to confirm buying
    /// at selectedCast when affordable, and otherwise states the shortfall. With t = 1 it offers
    /// 300 coins for an ad. With t = 2 it shows the shortfall text and adds the 300-coin handler.
    /// </summary>
    public void ShowPopup(int t)
    {
        // Drop ad handlers from an earlier opening, so a single ad result cannot pay out through
        // several stacked subscriptions.
        disposableAds2.Clear();


        // With enough coins the OK button is shown for confirmation; otherwise it is hidden and
        // the text gives the missing amount, e.g. a price of 500 with 320 coins shows 180.
        if (t != 1)
        {
            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                if (Game.instance.COIN.Value >= selectedCast)
                {
                    game.rxPopupMoney.message2Text.text = "Купить выбранный элемент?";
                    game.rxPopupMoney.okBtn2.gameObject.SetActive(true);
                }
                else
                {
                    game.rxPopupMoney.message2Text.text = "Для покупки элемента не хватает " +
                                                          (selectedCast - Game.instance.COIN.Value) +
                                                          ".\nПосмотреть рекламу и получить 300 монет?";
                    game.rxPopupMoney.okBtn2.gameObject.SetActive(false);
                }
            }
            else
            {
                if (Game.instance.COIN.Value >= selectedCast)
                {
                    game.rxPopupMoney.message2Text.text = "Buy the selected item?";
                    game.rxPopupMoney.okBtn2.gameObject.SetActive(true);
                }
                else
                {
                    game.rxPopupMoney.message2Text.text = "To buy an item, there is not enough " +
                                                          (selectedCast - Game.instance.COIN.Value) +
                                                          ".\nView ads and get 300 coins?";
                    game.rxPopupMoney.okBtn2.gameObject.SetActive(false);
                }
            }
        }

        if (t == 1)
        {
            Game.instance.ui.clickSnd.Play();
            game.rxPopupMoney.okBtn2.gameObject.SetActive(false);

            // Take(1) makes this handler react to the popup's next result only; that result closes
            // the popup and adds 300 coins.
            game.rxPopupMoney.getResult.Take(1)
                .Select(r => r == UnityEngine.Advertisements.ShowResult.Finished)
                .Subscribe(__ =>
                {
                    game.rxPopupMoney.gameObject.SetActive(false);
                    Game.instance.COIN.Value += 300;
                }).AddTo(disposableAds2);

            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                game.rxPopupMoney.message2Text.text = "Посмотреть рекламу и получить 300 монет?";
            }
            else
            {
                game.rxPopupMoney.message2Text.text = "View ads and get 300 coins?";
            }
        }

        if (t == 2)
        {
            // Mode 2 keeps the shortfall text set above and adds the same one-result reward
            // handler.
            game.rxPopupMoney.getResult.Take(1)
                .Select(r => r == UnityEngine.Advertisements.ShowResult.Finished)
                .Subscribe(__ =>
                {
                    game.rxPopupMoney.gameObject.SetActive(false);
                    Game.instance.COIN.Value += 300;
                }).AddTo(disposableAds2);
        }

        game.rxPopupMoney.gameObject.SetActive(true);
    }

    /// <summary>
    /// Moves the camo list (t == 0) or the part list back by a fixed normalized step; with 15 camo
    /// children the step is 1 / (15 - 5) * 5 = 0.5.
    /// </summary>
    public void btnLeft(int t)
    {
        game.ui.clickSnd.Play();

        if (t == 0)
        {
            scrollCamo.value -= 1f / (contentCamoTrans.childCount - 5) * 5f;
        }
        else
        {
            scrollPart.value -= 1f / (contentPartTrans.childCount - 6) * 5f;
        }
    }

    /// <summary>
    /// Mirror of btnLeft; e.g. with 16 part children the step is 1 / (16 - 6) * 5 = 0.5 forward.
    /// </summary>
    public void btnRight(int t)
    {
        game.ui.clickSnd.Play();

        if (t == 0)
        {
            scrollCamo.value += 1f / (contentCamoTrans.childCount - 5) * 5f;
        }
        else
        {
            scrollPart.value += 1f / (contentPartTrans.childCount - 6) * 5f;
        }
    }

    /// <summary>
    /// Called with 1 for the part scrollbar and any other value for camo. It disables the left
    /// arrow near the start and the right arrow near the end, using a 0.01 margin, and swaps in the
    /// matching arrow sprites.
    /// </summary>
    public void changeScroll(int t)
    {
        if (t == 1)
        {
            leftPartBtn.interactable = scrollPart.value >= 0.01f;
            leftPartBtn.image.sprite = scrollPart.value <= 0.01f ? leftRightSpriteList[0] : leftRightSpriteList[1];
            rightPartBtn.interactable = scrollPart.value <= 0.99f;
            rightPartBtn.image.sprite = scrollPart.value >= 0.99f ? leftRightSpriteList[2] : leftRightSpriteList[3];
        }
        else
        {
            leftCamoBtn.interactable = scrollCamo.value >= 0.01f;
            leftCamoBtn.image.sprite = scrollCamo.value <= 0.01f ? leftRightSpriteList[0] : leftRightSpriteList[1];
            rightCamoBtn.interactable = scrollCamo.value <= 0.99f;
            rightCamoBtn.image.sprite = scrollCamo.value >= 0.99f ? leftRightSpriteList[2] : leftRightSpriteList[3];
        }
    }

    /// <summary>
    /// A skin that is not in lockCamo is applied at once. A locked skin costs 500: with enough
    /// coins a confirmation popup opens and its OK handler pays and unlocks the skin, otherwise the
    /// ad-offer popup opens. ShowCamo runs at the end in every case.
    /// </summary>
    public void camoBtnClick(int num)
    {
        // All is true when num is absent from lockCamo, including when the list is empty.
        if (dataSave.weaponDataList[weaponNum].lockCamo.All(x => x != num))
        {
            dataSave.weaponDataList[weaponNum].skins = num;
            game.ui.clickCamoSnd.Play();
        }
        else
        {
            if (Game.instance.COIN.Value >= 500)
            {
                Game.instance.ui.clickSnd.Play();

                // Remove the OK handler of any earlier purchase before subscribing this one.
                disposableAds.Clear();
                game.rxPopupMoney.okBtn2.gameObject.SetActive(true);
                game.rxPopupMoney.gameObject.SetActive(true);
                selectedCast = 500;

                ShowPopup(0);

                game.rxPopupMoney.okBtn2.OnClickAsObservable().Subscribe(_ =>
                {
                    Game.instance.COIN.Value -= 500;
                    game.rxPopupMoney.gameObject.SetActive(false);

                    // Removing num from lockCamo unlocks the skin; skins is left unchanged, so it
                    // is not applied until clicked again.
                    dataSave.weaponDataList[weaponNum].lockCamo.Remove(num);
                    ShowCamo();

                    game.ui.clickSnd.Play();
                }).AddTo(disposableAds);
            }
            else
            {
                game.rxPopupMoney.okBtn2.gameObject.SetActive(false);
                game.ui.clickSnd.Play();
                selectedCast = 500;
                ShowPopup(2);
            }
        }

        ShowCamo();
    }

    /// <summary>
    /// Marks the selected and locked camo buttons, then sets every CamoItem sprite under the
    /// weapon, inactive ones included, to the entry at the saved skin index. Each CamoItem's camo
    /// list therefore needs an entry for every skin index in use.
    /// </summary>
    private void ShowCamo()
    {
        for (var i = 0; i < camoItemList.Count; i++)
        {
            var c = camoItemList[i];
            c.selectedImage.enabled = dataSave.weaponDataList[weaponNum].skins == i;
            c.lockImage.enabled = dataSave.weaponDataList[weaponNum].lockCamo.Any(x => x == i);
            // The lock image's first child is shown only while the skin is locked.
            c.lockImage.transform.GetChild(0).gameObject
                .SetActive(dataSave.weaponDataList[weaponNum].lockCamo.Any(x => x == i));
        }

        foreach (var camoItem in weapon.transform.GetComponentsInChildren<CamoItem>(true))
        {
            camoItem.GetComponent<SpriteRenderer>().sprite = camoItem.camo[dataSave.weaponDataList[weaponNum].skins];
        }
    }

    /// <summary>
    /// Rebuilds the part buttons before showing the pad so lock and selection marks match the save
    /// data; also reused after a part purchase to refresh the list.
    /// </summary>
    public void partShowBtn()
    {
        game.ui.clickSnd.Play();

        creatItem();

        partPadTrans.gameObject.SetActive(true);

        downBtnPadObj.SetActive(false);
        leftBtnPadObj.SetActive(false);
    }

    public void camoShowBtn()
    {
        game.ui.clickSnd.Play();

        camoPadTrans.gameObject.SetActive(true);

        downBtnPadObj.SetActive(false);
        leftBtnPadObj.SetActive(false);
    }

    public void backPartBtn()
    {
        game.ui.clickBackSnd.Play();

        scrollPart.value = 0;
        partPadTrans.gameObject.SetActive(false);
        downBtnPadObj.SetActive(true);
        leftBtnPadObj.SetActive(true);

        // Turning fire mode off and on again reruns its disable and enable handlers, as is also
        // done after each part toggle.
        game.fireMode.gameObject.SetActive(false);
        game.fireMode.gameObject.SetActive(true);
    }

    public void backCamoBtn()
    {
        game.ui.clickBackSnd.Play();

        scrollCamo.value = 0;
        camoPadTrans.gameObject.SetActive(false);
        downBtnPadObj.SetActive(true);
        leftBtnPadObj.SetActive(true);
    }

    /// <summary>
    /// Destroys the old part buttons and creates new ones: one per startSetPartList entry, then one
    /// per weapon part. Each part button is named after its part's enum name, and ShowProgress and
    /// selectedItemSprite find buttons by that name.
    /// </summary>
    public void creatItem()
    {
        foreach (var i in itemList)
        {
            Destroy(i.gameObject);
        }

        itemList.Clear();

        // The part scroll position is kept across the rebuild and restored once the buttons exist.
        var ss = scrollPart.value;

        for (var i = 0; i < startSetPartList.Count; i++)
        {
            var o = Instantiate(itemPrefab);
            o.transform.SetParent(partContentPadTrans);
            o.transform.localScale = Vector3.one;
            o.transform.localPosition = Vector3.zero;
            o.name = "Item_" + i;
            var ob = o.GetComponent<Item>();
            ob.itemBtn.image.sprite = game.db.partDictinary[startSetPartList[i].namePart].sprite;
            ob.text.text = game.db.partDictinary[startSetPartList[i].namePart].name;

            ob.itemBtn.OnClickAsObservable().Subscribe(_ =>
            {
                // Clearing equipPart removes every attachment; ShowProgress then hides all parts
                // and applies the skin again.
                dataSave.weaponDataList[weaponNum].equipPart.Clear();
                ShowProgress();
                game.ui.clickPartSnd.Play();
            }).AddTo(this);

            // Every stock button gets this name; selectedItemSprite never highlights it.
            ob.name = "mod_stock";
            ob.selectedImage.enabled = false;
            itemList.Add(ob);
        }

        setPartList = new List<Weapon.SetPart>(weapon.partList);
        for (var i = 0; i < setPartList.Count; i++)
        {
            var o = Instantiate(itemPrefab);
            o.transform.SetParent(partContentPadTrans);
            o.transform.localScale = Vector3.one;
            o.transform.localPosition = Vector3.zero;
            o.name = "Item_" + i;
            var ob = o.GetComponent<Item>();
            ob.itemBtn.image.sprite = game.db.partDictinary[setPartList[i].namePart].sprite;
            ob.text.text = game.db.partDictinary[setPartList[i].namePart].name;
            ob.name = setPartList[i].namePart.ToString();
            itemList.Add(ob);
            // The lock shows only when the part is flagged lockable and its name is still listed
            // in this weapon's lockPart.
            itemList[i + startSetPartList.Count].lockImage.enabled = (setPartList[i].isLock &&
                                                                      dataSave.weaponDataList[weaponNum].lockPart.Any(
                                                                          x => x.Equals(setPartList[i].namePart
                                                                              .ToString())));
            itemList[i + startSetPartList.Count].lockImage.transform.GetChild(0).gameObject.SetActive(
                (setPartList[i].isLock &&
                 dataSave.weaponDataList[weaponNum].lockPart.Any(x => x.Equals(setPartList[i].namePart.ToString()))));
            // The price label comes from the first castList entry whose part matches.
            itemList[i + startSetPartList.Count].lockImage.transform.GetChild(0).GetComponent<Text>().text = game.db
                .castList.FirstOrDefault(x => x.part == setPartList[i].namePart).cast.ToString();

            // A per-iteration copy, because a for-loop variable is shared, so every closure would
            // otherwise see the final index.
            int ii = i;

            ob.itemBtn.OnClickAsObservable().Subscribe(_ =>
            {
                // A free or already unlocked part is toggled through addDataPart; a locked one
                // goes to the purchase flow below.
                if (!setPartList[ii].isLock || !dataSave.weaponDataList[weaponNum].lockPart.Any(x =>
                        x.Equals(setPartList[ii].namePart.ToString())))
                {
                    addDataPart(setPartList[ii].namePart.ToString());
                    game.fireMode.gameObject.SetActive(false);
                    game.fireMode.gameObject.SetActive(true);
                    game.ui.clickPartSnd.Play();
                }
                else
                {
                    if (Game.instance.COIN.Value >= game.db.castList.FirstOrDefault(x =>
                            x.part == setPartList[ii].namePart).cast)
                    {
                        disposableAds.Clear();
                        game.rxPopupMoney.okBtn2.gameObject.SetActive(true);
                        game.rxPopupMoney.gameObject.SetActive(true);
                        selectedCast = game.db.castList.FirstOrDefault(x => x.part == setPartList[ii].namePart).cast;

                        ShowPopup(0);

                        game.rxPopupMoney.okBtn2.OnClickAsObservable().Subscribe(___ =>
                        {
                            Game.instance.COIN.Value -= game.db.castList
                                .FirstOrDefault(x => x.part == setPartList[ii].namePart).cast;
                            game.rxPopupMoney.gameObject.SetActive(false);

                            // Unlocking removes the name from lockPart, and partShowBtn rebuilds
                            // the list so the lock mark disappears.
                            dataSave.weaponDataList[weaponNum].lockPart.Remove(setPartList[ii].namePart.ToString());
                            partShowBtn();
                            game.ui.clickSnd.Play();
                        }).AddTo(disposableAds);
                    }
                    else
                    {
                        game.rxPopupMoney.okBtn2.gameObject.SetActive(false);
                        game.ui.clickSnd.Play();
                        selectedCast = game.db.castList.FirstOrDefault(x => x.part == setPartList[ii].namePart).cast;
                        ShowPopup(2);
                    }
                }
            }).AddTo(this);

            ob.selectedImage.enabled = false;
            if (setPartList[i].isLock && dataSave.weaponDataList[weaponNum].lockPart.Any(x =>
                    x.Equals(setPartList[i].namePart.ToString())))
            {
                selectedItemSprite(setPartList[i].namePart.ToString(), 0);
            }
        }

        scrollPart.value = ss;

        // The final pass sets each highlight from membership in equipPart and overrides any
        // highlight set earlier in this method.
        foreach (var item in itemList)
        {
            item.selectedImage.enabled = dataSave.weaponDataList[weaponNum].equipPart.Any(x => x.Equals(item.name));
        }
    }

    /// <summary>
    /// Toggles a part. An equipped name is removed; otherwise each equipped part that shares its
    /// second underscore-separated segment, or that proverkaMod flags, is removed first. For
    /// example, adding mod_grip_02 removes mod_grip_01. The loop walks a copy because it removes
    /// entries from the original list. Names need at least one underscore.
    /// </summary>
    private void addDataPart(string name)
    {
        if (dataSave.weaponDataList[weaponNum].equipPart.Any(x => x == name))
        {
            dataSave.weaponDataList[weaponNum].equipPart.Remove(name);
        }
        else
        {
            var dataCopy = new List<string>(dataSave.weaponDataList[weaponNum].equipPart);

            foreach (var j in dataCopy)
            {
                if (name.Split('_')[1] == j.Split('_')[1] || proverkaMod(name, j))
                {
                    dataSave.weaponDataList[weaponNum].equipPart.Remove(j);
                }
            }

            dataSave.weaponDataList[weaponNum].equipPart.Add(name);
        }

        ShowProgress();
    }

    /// <summary>
    /// Returns true for pairs that are removed from each other in either order: any grip with any
    /// launcher, and any laser with mod_grip_04. For example, a = mod_laser_01 and b = mod_grip_04
    /// match the second branch.
    /// </summary>
    private bool proverkaMod(string a, string b)
    {
        if ((a.Split('_')[1] == "grip" && b.Split('_')[1] == "launcher") ||
            (b.Split('_')[1] == "grip" && a.Split('_')[1] == "launcher"))
        {
            return true;
        }
        else if ((a.Split('_')[1] == "laser" && b == "mod_grip_04") ||
                 (b.Split('_')[1] == "laser" && a == "mod_grip_04"))
        {
            return true;
        }
        else return false;
    }

    /// <summary>
    /// Finds the object named after the part anywhere under the weapon and sets it active or
    /// inactive; a part with no matching object is ignored.
    /// </summary>
    public void setupPart(DataBase.partWeapon part, bool isActive = true)
    {
        var partObj = VFindGameObject(weapon.transform, part.ToString());
        if (partObj)
        {
            partObj.SetActive(isActive);
        }
    }

    /// <summary>
    /// Depth-first search of the descendants of trans, not trans itself; it checks each child's
    /// name before descending into it and returns the first match, or null.
    /// </summary>
    public GameObject VFindGameObject(Transform trans, string name)
    {
        GameObject retVal = null;
        int c = trans.childCount;
        for (int i = 0; i < c; i++)
        {
            if (trans.GetChild(i).name == name) return trans.GetChild(i).gameObject;
            if (trans.GetChild(i).childCount > 0)
            {
                retVal = VFindGameObject(trans.GetChild(i), name);
                if (retVal) return retVal;
            }
        }

        return retVal;
    }

    /// <summary>
    /// Highlights the named button when mode is 0 or more, but never for mod_stock; an empty list
    /// or an unknown name leaves everything unchanged.
    /// </summary>
    private void selectedItemSprite(string name, int mode = -1)
    {
        if (itemList.Count == 0)
        {
            return;
        }

        var b = itemList.FirstOrDefault(x => x.name.Equals(name));
        if (!b)
        {
            return;
        }

        b.selectedImage.enabled = mode >= 0 && name != "mod_stock";
    }

    /// <summary>
    /// Clears every button highlight and deactivates the object of each part in the weapon's
    /// partList.
    /// </summary>
    public void hideAllParts()
    {
        foreach (var i in itemList)
        {
            i.selectedImage.enabled = false;
        }

        for (var i = 0; i < weapon.partList.Count; i++)
        {
            setupPart(weapon.partList[i].namePart, false);
        }
    }

    /// <summary>
    /// Resets the weapon to bare and applies the skin, then activates and highlights each equipped
    /// part. Saved names pass through stringToPart, so each one must be a partWeapon member name.
    /// </summary>
    public void ShowProgress()
    {
        hideAllParts();
        ShowCamo();

        if (dataSave.weaponDataList[weaponNum].equipPart.Count > 0)
        {
            foreach (var part in dataSave.weaponDataList[weaponNum].equipPart)
            {
                setupPart(stringToPart(part));
                var b = itemList.FirstOrDefault(x => x.name == part);
                if (b)
                {
                    b.selectedImage.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Builds default save data in game.weaponList order. Each weapon gets 0, an empty list, the
    /// names of parts flagged isLock, and the indices of true lockCamoList flags; flags [false,
    /// true, true] give [1, 2]. The result is saved at once.
    /// </summary>
    public DataSave FirstLaunchProgress()
    {
        var ds = new DataSave();
        ds.weaponDataList = new List<DataWeapon>();

        int money = 0;
        // A "money" preference that parses as an integer sets the starting coin balance; otherwise
        // the balance is left as it is.
        if (int.TryParse(game.preferences.getPreferences("money"), out money))
        {
            PlayerPrefs.SetInt("coin", money);
            game.COIN.Value = money;
        }

        for (var w = 0; w < game.weaponList.Count; w++)
        {
            var ls = new List<string>();
            foreach (var l in game.weaponList[w].partList)
            {
                if (l.isLock)
                {
                    ls.Add(l.namePart.ToString());
                }
            }

            var l2 = new List<int>();
            for (var n = 0; n < game.weaponList[w].lockCamoList.Count; n++)
            {
                if (game.weaponList[w].lockCamoList[n])
                {
                    l2.Add(n);
                }
            }

            ds.weaponDataList.Add(new DataWeapon(0, new List<string>(), ls, l2));
        }

        PlayerPrefsSerializer.Save("data", ds);

        return ds;
    }

    public DataSave LoadProgress()
    {
        return (DataSave) PlayerPrefsSerializer.Load("data");
    }

    public void SaveProgress(DataSave ds)
    {
        PlayerPrefsSerializer.Save("data", ds);
    }

    /// <summary>
    /// Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
    /// partWeapon member.
    /// </summary>
    public DataBase.partWeapon stringToPart(string nm)
    {
        return (DataBase.partWeapon) Enum.Parse(typeof(DataBase.partWeapon), nm);
    }
}
