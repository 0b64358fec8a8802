/*
 * Turns "LevelLimitTable" rows into a multiplier and an addend for each level, keyed by the
 * level's resource identifier, and applies them as ceil(limit * mul + add). A row with id
 * "default" replaces the fallback pair used for levels that have no row. Other rows cover one
 * level or an inclusive "from~to" range, and the kind column selects the LevelId kind, with WORLD
 * as the default.
 */
using System.Collections.Generic;
using UnityEngine;


public sealed class LevelLimitDataProvider : DataProviderBase
{
	/// <summary>
	/// These fallbacks start at mul 2 and add 0. A "default" row overwrites them, and they keep
	/// that value across later refreshes.
	/// </summary>
	float defaultMul_ = 2.0f;
	float defaultAdd_ = 0.0f;
	readonly Dictionary<string, float> mulValues_ = new Dictionary<string, float>();
	readonly Dictionary<string, float> addValues_ = new Dictionary<string, float>();


	public override void RefreshData(bool isPremiumVersion)
	{
		mulValues_.Clear();

		var sheet = Datasheet.GetList("LevelLimitTable");
		if (sheet == null)
			return;

		for (int i = 0; i < sheet.Count; i++)
		{
			var dic = sheet[i] as Dictionary<string, object>;
			if (dic == null)
				continue;

			object stageId = dic["id"];
			// A missing mul or add takes the current fallback, so a row listed before the
			// "default" row gets the earlier fallback.
			float mul = dic.GetValue<float>("mul", defaultMul_, x => System.Convert.ToSingle(x));
			float add = dic.GetValue<float>("add", defaultAdd_, x => System.Convert.ToSingle(x));

			if ("default".Equals(stageId))
			{
				defaultMul_ = mul;
				defaultAdd_ = add;
				continue;
			}

			int from = 0;
			int to = 0;

			string stageIdString = stageId as string;
			// "3~5" gives from 3 and to 5, which writes levels 3, 4 and 5. A plain value such as 7
			// covers one level. int.Parse throws on a part that is not numeric.
			if (stageIdString != null && stageIdString.Contains("~"))
			{
				int index = stageIdString.IndexOf('~');
				string fromStr = stageIdString.Substring(0, index);
				string toStr = stageIdString.Substring(index + 1);

				from = int.Parse(fromStr);
				to = int.Parse(toStr);
			}
			else
			{
				from = System.Convert.ToInt32(stageId);
				to = from;
			}

			// Rows with a zero or negative bound are skipped. A range with from greater than to
			// passes this check but writes nothing, because the loop below does not run.
			if (from <= 0 || to <= 0)
				continue;

			string category = dic.GetValue("category", (string)null);

			string kind = dic.GetValue("kind", (string)null);
			LevelId.Kind levelKind = LevelId.Kind.WORLD;
			if(kind != null && kind.Length > 0)
				levelKind = (LevelId.Kind)System.Enum.Parse(typeof(LevelId.Kind), kind, true);

			for (int level = from; level <= to; level++)
			{
				string identifier = LevelId.Create(levelKind, category, level).ToResourceIdentifier();

				// Indexer assignment lets a later row overwrite an earlier row for the same level.
				mulValues_[identifier] = mul;
				addValues_[identifier] = add;
			}
		}
	}


	/// <summary>
	/// For example, limit 10 with mul 1.5 and add 0.2 gives ceil(15.2) = 16. With the initial
	/// fallbacks of mul 2 and add 0, limit 7 gives 14.
	/// </summary>
	public int ApplyLimitEquation(LevelId levelId, float limitValue)
	{
		float mul = GetMul(levelId);
		float add = GetAdd(levelId);
		int value = Mathf.CeilToInt(limitValue * mul + add);
		return value;
	}


	float GetMul(LevelId levelId)
	{
		float value = 0.0f;
		string identifier = levelId.ToResourceIdentifier();
		if (mulValues_.TryGetValue(identifier, out value))
			return value;

		return defaultMul_;
	}


	float GetAdd(LevelId levelId)
	{
		float value = 0.0f;
		string identifier = levelId.ToResourceIdentifier();
		if (addValues_.TryGetValue(identifier, out value))
			return value;

		return defaultAdd_;
	}
}
