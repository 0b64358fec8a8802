/*
 * Lays out the set-complete panel for count mascots, 1 to 5. Per-count tables pick the layout
 * group spacing, the panel's local y and a uniform mascot scale. Unused mascot slots are
 * deactivated.
 */
using ActionEngine;
using UnityEngine;

public static class SetCompleteLayoutAEX {

	public static ActionBase Create(IAEScriptContext ctx) {
		var mascots = new Transform[5] {
			ctx.GetTransform("$mascot_0", null),
			ctx.GetTransform("$mascot_1", null),
			ctx.GetTransform("$mascot_2", null),
			ctx.GetTransform("$mascot_3", null),
			ctx.GetTransform("$mascot_4", null),
		};
		var panel = ctx.GetTransform("$panel", null);
		var layoutGroup = ctx.GetGameObject("$layout_group", null).GetComponent<EvledorScalableHorizontalLayoutGroup>();
		int count = ctx.GetInt("$count", 0); /* 성공한 Mascot 수가 1~5 까지 올 수 있음 */

		float[] scalePerCount = { 2.3f, 2f, 1.8f, 1.6f, 1.45f };
		float[] spacingPerCount = { 0, 150, 100, 70, 50 };
		float[] panelYPerCount = {20,20,20,25,30};

		return AE.Script(() => {
			// Maps count 1 to 5 onto table index 0 to 4. For example, count 3 gives scale 1.8,
			// spacing 100 and panel y 20. The lookup happens when the script runs, not when it is
			// built.
			int index = count - 1;
			float targetScale = scalePerCount[index];
			float spacing = spacingPerCount[index];
			float offsetY = panelYPerCount[index];

			layoutGroup.Spacing = spacing;
			panel.SetLocalY(offsetY);
			for (int i = 0; i < mascots.Length; i++) {
				bool isUsed = count > i; /* 해당 위치의 Mascot이 사용되는가 */
				mascots[i].gameObject.SetActive(isUsed);
				if (!isUsed) continue;
				mascots[i].localScale = Vector3.one * targetScale;
			}
		});
	}
}
