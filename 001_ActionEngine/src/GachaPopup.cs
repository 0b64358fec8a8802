/*
 * Runs the mascot prize machine. GachaPopupProp carries the mascot id and two flags, and
 * GachaPopup opens with the result hidden, plays either the spin machine action or the buy action,
 * then reveals the result layer when that action completes. OnOpen resets visibility, and
 * OnOpenComplete logs the event and calls PlayAction. PlayAction swaps a freshly instantiated
 * mascot model into mascotTr and fills its name and set texts before starting the chosen action.
 * Dismissal is prevented in OnOpen, and the OK button calls Dismiss.
 */
using System.Collections;
using ActionEngine;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fluent builder: each setter stores one value and returns the same instance so calls chain; flags
/// that are never set stay false.
/// </summary>
public class GachaPopupProp : PopupProp< GachaPopupProp > {
  public string Mascot { get; private set; }

  public bool IsNew { get; private set; }

  public bool IsBuyAction { get; private set; }

  public GachaPopupProp SetMascot (string mascot) {
    Mascot = mascot;
    return this;
  }

  public GachaPopupProp SetIsNew (bool isNew) {
    IsNew = isNew;
    return this;
  }

  public GachaPopupProp SetIsBuyAction (bool isBuyAction) {
    IsBuyAction = isBuyAction;
    return this;
  }
}

public class GachaPopup : Popup< GachaPopup, GachaPopupProp > {

  // MARK: - Serialized Fields

  // Result-Layer
  [SerializeField]
  GameObject resultLayer;

  // Action-Layer
  [Header("In-Progress Layer")]
  [SerializeField]
  GameObject gachaMachine;

  [SerializeField]
  ActionObject spinAction;

  [SerializeField]
  private GameObject buyActionLayer;

  [SerializeField]
  private AEScriptRunner buyMascotAEX;

  // Result-Layer
  [Header("Result Layer")]
  [SerializeField]
  GameObject mascotTr;

  [SerializeField]
  Text mascotNameText;

  [SerializeField]
  Text mascotSetText;

  [SerializeField]
  GameObject newMark;

  [SerializeField]
  EvledorButton okButton;

  [SerializeField]
  EvledorButton shareButton;

  // MARK: - Private Fields

  ShareManager shareManager_;

  private DataManager dataManager_;

  // MARK: - Public Methods

  public override string[] GetActiveBarOptions () {
    return new [] {
      "jewel_bar_without_buy",
      "cube_bar_option_without_buy"
    };
  }

  // MARK: - Lifecycle

  protected override void OnAwake () {
    shareManager_ = Backpack.Locator.Resolve< ShareManager >();
    dataManager_ = Backpack.Locator.Resolve< DataManager >();

    okButton.SetClickHandler( OnOkClick );
    shareButton.SetClickHandler( OnShareClick );
  }

  protected override void OnOpen () {
    PreventDismissable();

    gachaMachine.transform.localPosition = Vector3.zero;
    gachaMachine.transform.localScale    = Vector3.one;
    gachaMachine.SetActive( true );

    resultLayer.SetActive( false );
    mascotTr.SetActive( false );
    newMark.SetActive( false );

    // After the reset above, only one of the two layers stays active: the machine for a normal
    // spin, or the buy layer when IsBuyAction is set.
    gachaMachine.SetActive( !Prop.IsBuyAction );
    buyActionLayer.SetActive( Prop.IsBuyAction );
  }

  protected override void OnOpenComplete () {
    var mascotId = Prop.Mascot;
    PlayAction( mascotId );

    LogMediator.LogEvent( "item", "prize_machine", mascotId );
  }

  private void PlayAction ( string mascotId ) {
    var dataProvider = dataManager_.GetProvider< MascotDataProvider >();
    var mascotData = dataProvider.GetData( mascotId );
    var resource = dataProvider.GetResource( mascotId );

    var mascotObject = Instantiate( resource.gameModel );

    // Children are first detached from mascotTr and collected, then destroyed in a second pass;
    // Destroy only takes effect at the end of the frame, and detaching keeps them out of the
    // hierarchy until then.
    var destroyList = new ArrayList();
    for ( var i = 0; i < mascotTr.transform.childCount; ++i ) {
      var child = mascotTr.transform.GetChild( i );
      child.parent = null;
      destroyList.Add( child.gameObject );
    }

    for ( var i = 0; i < destroyList.Count; ++i ) {
      var go = ( GameObject )destroyList[i];
      Destroy( go );
    }

    // The parent's rotation and mascotTr's scale are set to neutral while the new model is
    // parented, then restored. This attaches the model against identity rotation and unit scale
    // before it inherits the saved values. The parent's local position is left at zero.
    var saveRotation = mascotTr.transform.parent.transform.localRotation;
    var saveLocalScale = mascotTr.transform.localScale;
    mascotTr.transform.parent.transform.localRotation = Quaternion.identity;
    mascotTr.transform.parent.localPosition = Vector3.zero;
    mascotTr.transform.localScale = Vector3.one;

    mascotObject.transform.parent = mascotTr.transform;
    mascotObject.SetLayerRecursively( LayerMask.NameToLayer( "UIMascot" ) );

    mascotObject.transform.localPosition = Vector3.zero;
    mascotTr.transform.parent.transform.localRotation = saveRotation;
    mascotTr.transform.localScale = saveLocalScale;

    mascotNameText.text = Locale.Text( "mascot." + mascotId );
    mascotSetText.gameObject.SetActive( mascotData.set != null );
    if ( mascotData.set != null ) {
      mascotSetText.text = Locale.Text( "mascot_set." + mascotData.set );
    }

    var isBuyAction = Prop.IsBuyAction;
    // Both branches end by activating the result layer. The buy path appends a script step after
    // the buy action, and the spin path passes the new-character flag in and uses the action's
    // completion callback.
    if ( isBuyAction ) {
      AE.PlayUnscaled( AE.Sequence(
        buyMascotAEX.Create(),
        AE.Script( () => resultLayer.SetActive( true ) )
      ) );
    }
    else {
      spinAction.Set( "$is_new_character", Prop.IsNew )
        .Create()
        .SetUnscaled( true )
        .OnComplete( () => resultLayer.SetActive( true ) )
        .Play();
    }
  }

  private void OnOkClick () {
    Dismiss( false );
  }

  private void OnShareClick () {
    shareManager_.ShareMascot( Prop.Mascot );
  }

}
