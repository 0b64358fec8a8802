/*
 * Pops in the tag label. It starts at 1.2 scale and fully transparent, fades in while swelling to
 * 1.3, settles to normal size, then plays a sound.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;
using ActionEngine;

public static class GameResultTagLabelAEX {
    public static ActionBase Create(IAEScriptContext ctx) {
        var tagLabelTr = ctx.GetTransform("$tag_label_tr");
        var tagLabelCanvasGroup = tagLabelTr.GetComponent<CanvasGroup>();

        // The fade (0.3 s) and the swell (0.2 s) run together, so the settle step starts only
        // after the slower fade finishes.
        return AE.Sequence(
            AE.Script(() => {
                tagLabelTr.localScale = Vector3.one * 1.2f;
                tagLabelCanvasGroup.alpha = 0;
                tagLabelTr.gameObject.SetActive(true);
            }),
            AE.Parallel(
                tagLabelCanvasGroup.AEFade(1, 0.3f),
                tagLabelTr.AEScale(1.3f, 0.2f).SetEasing(Easings.QuadIn)
            ),
            tagLabelTr.AEScale(1.0f, 0.1f).SetEasing(Easings.Linear),
            AE.Script(() => {
                SoundPlayer.Play("SoftBoom", 0.8f);
            })
        );
    }

}
