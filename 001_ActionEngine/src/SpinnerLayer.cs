/*
 * Starts hidden from Awake and toggles through the attached SpinnerAction; when hiding, the object
 * is deactivated only once the hide callback fires.
 */
using UnityEngine;

[RequireComponent(typeof (SpinnerAction))]
public sealed class SpinnerLayer : MonoBehaviour {
    private SpinnerAction action_;

    private void Awake() {
        action_ = GetComponent<SpinnerAction>();
        gameObject.SetActive(false);
    }

    public void SetVisible(bool visible) {
        if (visible) {
            gameObject.SetActive(true);
            action_.Show();
        } else {
            action_.Hide(() => {
                gameObject.SetActive(false);
            });
        }
    }
}
