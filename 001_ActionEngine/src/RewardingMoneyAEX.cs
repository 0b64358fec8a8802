/*
 * Builds a coin-reward animation. A number of pooled money objects, tied to the reward count,
 * spawn under the start parent, pop outward, then fly to the end parent. Each arriving coin calls
 * the money bar's FakeUpdateCount. The bar first receives -count, each coin passes a smaller
 * negative delta, and a final call passes 0. The pooled objects are handed back to the pool when
 * the returned action is killed.
 */
using System;
using ActionEngine;
using UnityEngine;

public static class RewardingMoneyAEX {
	public static ActionBase Create(IAEScriptContext ctx) {
		GameObject moneyBarEditorObj = ctx.GetGameObject("$money_bar", null);
		var moneyBar = moneyBarEditorObj.GetComponent<IMoneyBarController>();
		GameObject barIcon = moneyBar.GetMoneyIcon();

		string moneySrcName = ctx.GetString("$money_src", null);
		Transform startParent = ctx.GetTransform("$start_parent", null);
		Transform endParent = ctx.GetTransform("$end_parent", null);
		int count = ctx.GetInt("$count", 0);
		float moneyBirthRatio = ctx.GetFloat("$birth_ratio", 0f);
		float moneyMovingRatio = ctx.GetFloat("$move_ratio", 0f);

		// Caps visible coins by growing logarithmically past 50: count 50 gives 50, count 51 gives
		// 50 + log2(1) = 50, count 100 gives 50 + (int)log2(50) = 55.
		int objCount = count > 50 ? 50 + (int)Mathf.Log(count - 50, 2) : count;
		GameObject[] moneyObjs = CreateMoneyObjects(moneySrcName, startParent, objCount);

		var action = AE.Parallel();
		for (int i = 0; i < moneyObjs.Length; i++) {
			GameObject moneyObj = moneyObjs[i];
			var moneyTr = moneyObj.transform;

			// Stagger grows with log base 500 of the index: the first coin (i = 0) has zero delay,
			// and coin i = 499 waits 0.5 times the ratio.
			float delay1 = Mathf.Log(i + 1, 500) * 0.5f * moneyBirthRatio;
			float delay2 = Mathf.Log(i + 1, 500) * 0.5f * moneyMovingRatio;

			var movePos = new Vector3(UnityEngine.Random.Range(-200f, 200f), UnityEngine.Random.Range(-100f, 100f), 0);
			Vector3 birthPos = movePos * 0.3f;

			// Delta left on the bar after this coin lands, scaled to the real count. With count
			// 100 and objCount 55, coin 0 gives (int)(-54 * 1.818) = -98, and the last coin gives
			// 0. A count of 0 creates no coins, so this loop never runs.
			int fakeDelta = (int)(-(objCount - (i + 1)) * ((float)count / objCount));

			var moneyAction = AE.Sequence();
			moneyAction.AddAction(AE.Script(() => {
				moneyTr.SetParent(startParent);
				moneyTr.localPosition = birthPos;
				moneyTr.localScale = new Vector3(0.1f, 0.1f, 1f);
			}));
			moneyAction.AddAction(AE.Delay(delay1));
			moneyAction.AddAction(AE.Script(() => { moneyObj.SetActive(true); }));
			// Pops the coin from 0.3 of its offset out to the full random offset while its scale
			// springs from 0.1 to 1.
			moneyAction.AddAction(AE.Parallel(
				moneyTr.AELocalMove(movePos, 0.5f).SetEasing(Easings.QuadOut),
				moneyTr.AEScale(1f, 0.5f).SetEasing(Easings.ElasticOut)
			));
			moneyAction.AddAction(AE.Delay(delay2));
			// Reparents before the fly-in so that moving to Vector3.zero targets the end parent's
			// origin.
			moneyAction.AddAction(AE.Script(() => {
				moneyTr.SetParent(endParent);
				moneyTr.SetLocalZ(0f);
			}));
			moneyAction.AddAction(AE.Parallel(
				moneyTr.AEScale(0.8f, 0.5f),
				moneyTr.AELocalMove(Vector3.zero, 0.5f).SetEasing(Easings.QuadIn)
			));
			moneyAction.AddAction(AE.Script(() => { moneyObj.SetActive(false); }));
			moneyAction.AddAction(AE.Script(() => { moneyBar.FakeUpdateCount(fakeDelta, useTween: false); }));

			action.AddAction(moneyAction);
		}

		var finalAction = AE.Sequence();
		// Parents endParent under the bar icon and places it at local (0, 0, 2). It then moves
		// endParent to the icon's parent, keeping that world position because SetParent keeps
		// world position by default, and resets its scale.
		finalAction.AddAction(AE.Script(() => {
			moneyBar.FakeUpdateCount(-count, useTween: true);
			endParent.SetParent(null);
			endParent.SetParent(barIcon.transform);
			endParent.localPosition = new Vector3(0, 0, 2);
			endParent.SetParent(barIcon.transform.parent);
			endParent.localScale = Vector3.one;
		}));
		finalAction.AddAction(action);
		finalAction.AddAction(AE.Script(() => { moneyBar.FakeUpdateCount(0, useTween: true); }));

		// Coins are pooled only when the action is killed, not when it completes.
		return finalAction.SetOnKill(() => PoolObjects(moneyObjs));
	}

	private static GameObject[] CreateMoneyObjects(string srcName, Transform startParent, int count) {
		var objs = new GameObject[count];
		for (int i = 0; i < objs.Length; i++) {
			var moneyObj = ObjectPool.Default.GetObjectForType(srcName);
			moneyObj.transform.SetParent(startParent);
			moneyObj.SetActive(false);
			objs[i] = moneyObj;
		}
		return objs;
	}

	private static void PoolObjects(GameObject[] objs) {
		for (int i = 0; i < objs.Length; i++) {
			// Skips slots whose object has already been destroyed, since Unity's null check treats
			// destroyed objects as null.
			if (objs[i] == null) continue;
			ObjectPool.Default.PoolObject(objs[i]);
		}
	}
}
