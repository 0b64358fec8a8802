/*
 * Drives a five-cube result animation: each cube drops out from a center point, circles outward in
 * two half-turn legs, shakes while growing, then snaps back to the center. A separate branch plays
 * timed sound cues alongside. Once every branch ends, the drum roll is stopped, finale sounds
 * play, and a white flash covers the cubes being hidden and the backdrop being cleared.
 */
using ActionEngine;
using UnityEngine;
using UnityEngine.UI;

public static class CubeLevelResultAEX
{
    public static ActionBase Create(IAEScriptContext ctx)
    {
        var cube_objs = new GameObject[]
        {
            ctx.GetGameObject("$cube_obj_5"),
            ctx.GetGameObject("$cube_obj_3"),
            ctx.GetGameObject("$cube_obj_1"),
            ctx.GetGameObject("$cube_obj_2"),
            ctx.GetGameObject("$cube_obj_4"),
        };
        var center_tr = ctx.GetTransform("$center_tr");
        var backImage = ctx.GetGameObject("$black_board").GetComponent<Image>();
        // Read once here, so the final collapse goes to where the center was when Create ran. The
        // two spiral tweens, by contrast, read center_tr.position again on every update.
        var center_pos = center_tr.position;
        // Set only by the last step of the sound branch. That branch lasts 3.1 s against the
        // cubes' 4.7 s, so it is assigned before Stop runs.
        ISoundSource drum_roll_src = null;

        var moveAction= AE.Parallel();

        for(var i = 0; i < cube_objs.Length; ++i)
        {
            var cube = cube_objs[i];

            // Spaces the cubes evenly around the circle with a 0.1π offset: i = 0 starts at 0.1π,
            // i = 1 at 0.5π and i = 4 at 1.7π.
            var start_angle = Mathf.Lerp(0f, 2 * Mathf.PI, (float)i / (float)cube_objs.Length) + 0.1f * Mathf.PI;

            var start_r = 2f;
            var big_r = 2.4f;
            var bigger_r = 3.3f;
            var delta_angle = 1.0f * Mathf.PI;
            
            // Reading each second argument as a duration, the steps take 0 + 1 + 1 + 1 + 1.5 + 0.2
            // = 4.7 s. The shake sign comes from i: even indices shake along +x and odd along −x;
            // indices 0 and 1 shake along +y and the rest along −y.
            var cubeAct = AE.Sequence(
                AE.Script(() => cube.SetActive(true)),
                cube.transform.AEScale(1f, 0),
                AE.Parallel(
                    backImage.AEFade(0.8f, 0.5f),
                    cube.transform.AEMove(center_tr.position + new Vector3(Mathf.Cos(start_angle) * start_r, Mathf.Sin(start_angle) * start_r, 0), 1f).SetEasing(Easings.BounceOut)
                    ),
                AE.Parallel(
                    AE.Tween(() => 0, x =>
                    {
                        // As x runs from 0 to 1, the angle advances π while the radius grows
                        // linearly from 2 to 2.4. At x = 0.5 the cube is a quarter-turn on at
                        // radius 2.2.
                        cube.transform.position = center_tr.position + new Vector3(Mathf.Cos(start_angle + delta_angle * x) * ((big_r - start_r) * x + start_r), Mathf.Sin(start_angle + delta_angle * x) * ((big_r - start_r) * x + start_r), 0);
                    }, 1f, 1f).SetEasing(Easings.BackIn),
                    cube.transform.AEScale(1.2f, 1f).SetEasing(Easings.BackIn)
                    ),
                AE.Tween(() => 0, x =>
                {
                    // This leg picks up at start_angle + π, where the first leg ended, and turns
                    // another π while the radius grows from 2.4 to 3.3.
                    cube.transform.position = center_tr.position + new Vector3(Mathf.Cos(start_angle + delta_angle + delta_angle * x) * ((bigger_r - big_r) * x + big_r), Mathf.Sin(start_angle + delta_angle + delta_angle * x) * ((bigger_r - big_r) * x + big_r), 0);
                }, 1f, 1f).SetEasing(Easings.QuartOut),
                AE.Parallel(
                    cube.transform.transform.AEShakePosition(new Vector3(i % 2 == 0 ? 0.1f : -0.1f, i < 2 ? 0.1f : -0.1f), 50, 1.5f).SetEasing(Easings.QuadIn),
                    cube.transform.AEScale(1.6f, 1.5f)
                    ),
                AE.Parallel(
                    cube.transform.AEMove(center_pos, 0.2f).SetEasing(Easings.QuartIn),
                    cube.transform.AEScale(1f, 0.2f).SetEasing(Easings.QuartIn)
                    )
                );

            moveAction.AddAction(cubeAct);
        }

        moveAction.AddAction(AE.Sequence(
            AE.Delay(0.4f),
            AE.Script(() => SoundPlayer.Play("Tok", -1, 1f)),
            AE.Delay(0.38f),
            AE.Script(() => SoundPlayer.Play("Tok", -1, 1f)),
            AE.Delay(0.12f),
            AE.Script(() => SoundPlayer.Play("Tok", -1, 1f)),
            AE.Delay(0.7f),
            AE.Script(() => SoundPlayer.Play("StarAppear", -1, 1f)),
            AE.Script(() => SoundPlayer.Play("Harp", -1, 1f)),
            AE.Delay(1.5f),
            AE.Script(() => drum_roll_src = SoundPlayer.PlayAndGetSource("DrumRoll", -1, 1f))
            ));

        return AE.Sequence(
            moveAction,
            AE.Script(() => drum_roll_src.Stop()),
            AE.Script(() => SoundPlayer.Play("Cymbal", -1, 1f)),
            AE.Script(() => SoundPlayer.Play("Claps", -1, 1f)),
            AE.Script(() => SoundPlayer.Play("Trumpet", -1, 1f)),
            AE.Script(() => WhiteBoard.instance.FadeIn(0.05f, 1f)),
            AE.Delay(0.05f),
            AE.Script(() => { foreach (var c in cube_objs) c.SetActive(false); }),
            backImage.AEFade(0f, 0f),
            AE.Script(() => WhiteBoard.instance.FadeOut(0.1f, 0f))
            );
    }
}
