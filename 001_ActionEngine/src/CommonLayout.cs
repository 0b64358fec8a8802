/*
 * Sets up two debug buttons at startup. One opens a TestPopup and the other toggles DebugWindow
 * input, and both are visible only when GameConfig's showCheatButton is set. Awake publishes this
 * component as the static Instance, so the last one to awaken wins.
 */
using UnityEngine;

public class CommonLayout : MonoBehaviour {
    [SerializeField]
    private ObjectPool objectPool;

    [Header("Misc Buttons")]
    [SerializeField]
    private EvledorButton ninjaButton;
    [SerializeField]
    private EvledorButton debugFuncButton;

    protected void Start() {
        ninjaButton.SetClickHandler(() => {
            Popup<TestPopup, DefaultPopupProp>.Create().Open();
        });
        ninjaButton.gameObject.SetActive(GameConfig.Default.showCheatButton);

        debugFuncButton.SetClickHandler(() => {
            DebugWindow.Instance.ToggleInput();
        });
        debugFuncButton.gameObject.SetActive(GameConfig.Default.showCheatButton);
    }

    public static CommonLayout Instance {
        get;
        private set;
    }

    protected void Awake() {
        Instance = this;
    }
}
