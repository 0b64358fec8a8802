using UnityEngine;

public struct PlatformPainterOptions
{
    /// <summary>
    /// worldRotation covers a world object that is rotating while painting happens.
    /// </summary>
    public int world;

    // 페인트 시점에 월드 오브젝트가 회전하는 경우를 위한 대비
    public Vector3 worldRotation;
}
