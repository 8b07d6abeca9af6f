/*
 * Each tap on the ads button shows the rewarded video ad and pushes its result to getResult's
 * subscribers, until this object is destroyed.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class RxPopupMoney : MonoBehaviour
{
    public Text message2Text;
    public Button okBtn2;
    public Button adsBtn;

    public Subject<ShowResult> getResult = new Subject<ShowResult>();

    private void Awake()
    {
        adsBtn.OnClickAsObservable().Subscribe(_ =>
        {
            Advertisement.Show("rewardedVideo", new ShowOptions {resultCallback = r => getResult.OnNext(r)});
        }).AddTo(this);
    }
}
