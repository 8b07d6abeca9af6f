/*
 * Keeps the scene's shared references and the coin count; Awake sets the static instance, calls
 * db.init and loads the saved coin count (0 when unset) into COIN.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class Game : MonoBehaviour
{
    public static Game instance;

    public UI ui;
    public DataBase db;
    public BuildMode buildMode;
    public FireMode fireMode;
    public RxPopupMoney rxPopupMoney;
    public Preferences preferences;
    public List<Weapon> weaponList;

    public IntReactiveProperty COIN = new IntReactiveProperty();

    private void Awake()
    {
        instance = this;
        db.init();
        COIN.Value = PlayerPrefs.GetInt("coin");
    }
}
