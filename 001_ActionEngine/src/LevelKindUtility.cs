/// <summary>
/// Picks a level kind: the cube flag wins, hidden levels count as special, all others are default.
/// </summary>
public static class LevelKindUtility
{
	public static LevelKind GetLevelKind(LevelId levelId, bool isCubeLevel)
	{
		if (isCubeLevel)
			return LevelKind.CUBE_LEVEL;
		
		if (levelId.IsHiddenLevel)
			return LevelKind.SPECIAL_LEVEL;
		
		return LevelKind.DEFAULT;
	}
}
