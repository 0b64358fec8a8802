using UnityEngine;

/// <summary>
/// 레벨을 입장하기 위해 필요한 정보
/// </summary>
public struct LevelParameters
{
    /// <summary>
    /// Everything needed to enter a level; mapPkgUris may hold several packages.
    /// </summary>
    public LevelId levelId;
    public int world;
    public PlayMode mode;
    public string customMascotId;
    public MapPackageUri[] mapPkgUris;
    public bool isTutorial;
    public bool isHardMode;
    public bool playCubeLevel;
    public bool hasCompletedBefore;
}
