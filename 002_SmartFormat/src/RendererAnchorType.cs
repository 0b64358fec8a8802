/// <summary>
/// 앵커가 될 수 있는 타입.
/// 좌우상하 축의 중앙인 center를 포함합니다.
/// </summary>
public enum RendererAnchorType {
	/// <summary>
	/// The edges are 0 to 3 and CENTER is 4, so arrays indexed by this enum need five slots.
	/// </summary>
	LEFT = 0,
	RIGHT = 1,
	TOP = 2,
	BOTTOM = 3,
	CENTER = 4,
}
