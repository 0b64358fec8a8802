/*
 * Pops in a panel. The panel and the title start at scale zero with the button inactive, and the
 * panel grows over 0.55 seconds with expo-out easing. The title follows 0.25 seconds later, and
 * 0.25 seconds after that the icon and title images flash magenta and return to white. The button
 * is activated only after all of this ends.
 */
using UnityEngine;
using UnityEngine.UI;

public static class PanelAEX {

	public static ActionEngine.ActionBase Create(ActionEngine.IAEScriptContext ctx)
	{
		var panelTr = ctx.GetTransform("$panel_tr", null);
		var titleTr = ctx.GetTransform("$title_tr", null);
		var icon = ctx.GetGameObject("$icon_go", null);
		var buttonGo = ctx.GetGameObject("$button_go", null);

		var titleImage = titleTr.GetComponent<Image>();
		var iconImage = icon.GetComponent<Image>();

		// Timing of the outer parallel: the title scale ends at 0.25+0.35 = 0.6, and the flashes
		// end at 0.25+0.25+0.15+0.10 = 0.75. That is longer than the panel's 0.55, so the parallel
		// lasts 0.75 seconds.
		var action = ActionEngine.AE.Sequence(
			ActionEngine.AE.Script(() => {
				panelTr.localScale = Vector3.zero;
				titleTr.localScale = Vector3.zero;
				// The scale reset happens inside a script, so it applies when the action starts
				// rather than when it is built.
				buttonGo.SetActive(false);
			}),

			ActionEngine.AE.Parallel(
				panelTr.AEScale(1f, 0.55f)
					.SetEasing(ActionEngine.Easings.ExpoOut),
				ActionEngine.AE.Sequence(
					ActionEngine.AE.Delay(0.25f),
					ActionEngine.AE.Parallel(
						titleTr.AEScale(1f, 0.35f)
							.SetEasing(ActionEngine.Easings.ExpoOut),
						ActionEngine.AE.Sequence(
							ActionEngine.AE.Delay(0.25f),
							iconImage.AEColor(new Color(1, 0, 1, 1), 0.15f),
							iconImage.AEColor(new Color(1, 1, 1, 1), 0.10f)
						),
						ActionEngine.AE.Sequence(
							ActionEngine.AE.Delay(0.25f),
							titleImage.AEColor(new Color(1, 0, 1, 1), 0.15f),
							titleImage.AEColor(new Color(1, 1, 1, 1), 0.10f)
						)
					)
				)
			),

			ActionEngine.AE.Script(() =>  {
				// This runs only once the 0.75-second parallel has completed.
				buttonGo.SetActive(true);
			})
		);

		return action;
	}

}
