/*
 * Plays up to three star reveals in parallel, starting at 1.0, 1.2 and 1.4 seconds. The star count
 * decides how many run, and each lower star runs whenever a higher one does. Stars one and two
 * share a pop-and-drop animation, each with its own sound and shake strength. The third star spins
 * twice at three times its size, triggers the white-board splash and shakes the panel much harder.
 * Every reveal ends with a particle effect on the star and a shake of the shared panel, based at
 * the panel position read at build time.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;
public static class GameResultStarAEX {
    public static ActionBase Create(IAEScriptContext ctx) {
        var star0Tr = ctx.GetTransform("$star_0_tr");
        var star1Tr = ctx.GetTransform("$star_1_tr");
        var star2Tr = ctx.GetTransform("$star_2_tr");
        var panelTr = ctx.GetTransform("$panel_tr");
        var numStars = ctx.GetInt("$stars", 3);

        var parallel = AE.Parallel();

        if (numStars >= 1) {
            parallel.AddAction(CreateStarAction(star0Tr, panelTr, 1.0f, "ResultStar0", 5.0f));
        }
        if (numStars >= 2) {
            parallel.AddAction(CreateStarAction(star1Tr, panelTr, 1.2f, "ResultStar1", 7.0f));
        }
        if (numStars >= 3) {
            parallel.AddAction(CreateStar3Action(star2Tr, panelTr, 1.4f, 25));
        }

        return parallel;
    }

    static ActionBase CreateStarAction(Transform starTr, Transform panelTr, float delay, string soundName, float shakeStrength) {
        // The star's resting position is captured when the action is built, so the pop can move
        // the star freely and the drop returns it there.
        var orgPos = starTr.localPosition;
        return AE.Sequence(
            AE.Delay(delay),
            AE.Script(() => {
                starTr.localEulerAngles = new Vector3(0, 0, 180);
                starTr.gameObject.SetActive(true);
            }),
            AE.Parallel(
                AE.Script(() => SoundPlayer.Play("StarAppear")),
                starTr.AEScale(1.5f, 0.3f),
                starTr.AEMoveY(0.3f, 0.3f).SetRelative(),
                starTr.AERotate(Vector3.zero, 0.2f)
            ),
            AE.Parallel(
                starTr.AEScale(1.0f, 0.2f).SetEasing(Easings.ExpoIn),
                starTr.AELocalMove(orgPos, 0.2f).SetEasing(Easings.ExpoIn)
            ),
            AE.Script(() => {
                SoundPlayer.Play(soundName);
                var go = ObjectPoolParticleUtility.PlayParticleSystem("effect_result_star", new Vector3(0, 0, -35));
                // With worldPositionStays false the effect keeps its local values under the star,
                // so it moves with the star.
                go.transform.SetParent(starTr, false);
            }),

            panelTr.AEShakeLocalPosition(Vector3.one * shakeStrength, 15, 1.5f).SetBaseValue(panelTr.localPosition)
        );
    }

    /// <summary>
    /// A relative rotation of -720 degrees over 0.75 s gives two full turns, while the star grows
    /// to scale 3 and rises 1 unit over 1 s. The drop back then matches the smaller stars.
    /// </summary>
    static ActionBase CreateStar3Action(Transform starTr, Transform panelTr, float delay, float shakeStrength) {
        var orgPos = starTr.localPosition;
        return AE.Sequence(
            AE.Delay(delay),
            AE.Script(() => {
                starTr.localEulerAngles = new Vector3(0, 0, 0);
                starTr.gameObject.SetActive(true);
            }),
            AE.Parallel(
                AE.Script(() => SoundPlayer.Play("StarAppear")),
                starTr.AEScale(3.0f, 1.0f),
                starTr.AEMoveY(1f, 1.0f).SetRelative(),
                starTr.AELocalRotate(new Vector3(0, 0, -720), 0.75f).SetRelative()
            ),
            AE.Parallel(
                starTr.AEScale(1.0f, 0.2f).SetEasing(Easings.ExpoIn),
                starTr.AELocalMove(orgPos, 0.2f).SetEasing(Easings.ExpoIn)
            ),
            AE.Script(() => {
                // The splash runs only when both the white board and the result background exist.
                // Its callback fires the success particles and turns the rays fully opaque.
                if (WhiteBoard.instance != null && ResultBackgroundDisplay.Instance != null) {
                    WhiteBoard.instance.makeSplashAction(() => {
                        ResultBackgroundDisplay.Instance.PlaySuccessParticle();
                        ResultBackgroundDisplay.Instance.SetRayAlpha(1.0f);
                    }, null, 0.1f, 0.05f).Play();
                }

                SoundPlayer.Play("ResultStar2");
                SoundPlayer.Play("ManyStars");
                var go = ObjectPoolParticleUtility.PlayParticleSystem("effect_result_star", new Vector3(0, 0, -35));
                go.transform.SetParent(starTr, false);
            }),
            panelTr.AEShakeLocalPosition(Vector3.one * shakeStrength, 13, 1).SetBaseValue(panelTr.localPosition)
        );
    }


}
