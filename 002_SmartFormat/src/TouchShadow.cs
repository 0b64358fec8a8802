/// <summary>
/// 터치 정보.
/// </summary>
public struct TouchShadow {
	/// <summary>
	/// Each field takes the name and type of a UnityEngine.Touch property, so one value of this
	/// struct can hold a copy of a touch's data.
	/// </summary>
	public float           altitudeAngle       ;
	public float           azimuthAngle        ;
	public UnityEngine.Vector2       deltaPosition       ;
	public float           deltaTime           ;
	public int             fingerId            ;
	public float           maximumPossiblePressure;
	/// <summary>
	/// phase uses Unity's TouchPhase and type uses TouchType, so values compare directly with
	/// Unity's own enums.
	/// </summary>
	public UnityEngine.TouchPhase    phase               ;
	public UnityEngine.Vector2       position            ;
	public float           pressure            ;
	public float           radius              ;
	public float           radiusVariance      ;
	public UnityEngine.Vector2       rawPosition         ;
	public int             tapCount            ;
	public UnityEngine.TouchType     type                ;
}
