/*
 * Celebration popup for a completed mascot set, which reports itself as not dismissable. On open
 * it shows the localized set name and puts each mascot of the set on a display slot. It then plays
 * the layout script with the mascot count, plays the appear animation, and logs the completion.
 * Play now closes all popups and, after a short input lock, opens the hidden level popup for the
 * same set.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;

public sealed class SetCompletePopupProp : PopupProp<SetCompletePopupProp>
{
    public string SetId { get; private set; }

    public SetCompletePopupProp SetSetId(string setId)
    {
        this.SetId = setId;
        return this;
    }
}

public sealed class SetCompletePopup : Popup<SetCompletePopup, SetCompletePopupProp>
{
    [SerializeField] Text messageText;
    [SerializeField] EvledorButton okButton;
    [SerializeField] EvledorButton playNowButton;
    [SerializeField] SetMascotItem[] mascotItems;

    [SerializeField] AEScriptRunner layoutAEX;
    [SerializeField] AEScriptRunner appearAEX;

    MascotDataProvider mascotProvider_;
    
    protected override void OnAwake()
    {
        mascotProvider_ = Backpack.Locator.Resolve<DataManager>().GetProvider<MascotDataProvider>();
        
        okButton.SetClickHandler(() => Dismiss());
        playNowButton.SetClickHandler(OnPlayNowClick);
    }

    public override string[] GetActiveBarOptions()
    {
        return new string[] { "jewel_bar_without_buy" };
    }

    public override bool IsDismissable()
    {
        return false;
    }

    protected override void OnOpen()
    {
        // 顯示組名
        var setName = Locale.Text($"mascot_set.{Prop.SetId}");
        messageText.text = Locale.Format("set_complete_popup.message", setName);
        
        // 顯示隨機角色
        var mascotList = mascotProvider_.GetMascotSet(Prop.SetId);
        // Slots are filled by position, so mascotItems needs at least as many entries as the set
        // has mascots.
        for (int i = 0; i < mascotList.Count; ++i)
        {
            var mascotItem = mascotItems[i];
            mascotItem.ChangeMascot(mascotList[i]);
        }

        // Play now is offered only when a HiddenLevelController instance exists.
        playNowButton.gameObject.SetActive(HiddenLevelController.Instance != null);
        
        ActionEngine.AE.PlayUnscaled(layoutAEX.Create(new System.Collections.Generic.Dictionary<string, object>()
                {
                    {"$count", mascotList.Count}
                }));

        appearAEX.Play();

        LogMediator.LogEvent("item", "set_complete", Prop.SetId);
    }

    void OnPlayNowClick()
    {
        PopupSystem.Default.DismissAll();

        // 顯示時間需保證動畫有播放完畢
        SingletonBehaviour<EvledorInputManager>.instance.SetEnabled(false);
        // Input is re-enabled inside the delayed call, right before the hidden level popup opens.
        Co.Delay(() =>
        {
            SingletonBehaviour<EvledorInputManager>.instance.SetEnabled(true);
            HiddenLevelController.Instance.OpenPopup(Prop.SetId);
        }, 0.25f);
    }
}
