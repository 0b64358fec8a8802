using UnityEngine;

/// <summary>
/// 오버레이 컴포넌트
/// </summary>
public class OverlayObject : MapObjectComponent
{
    // Inspector fields

    [SerializeField]
    MapObjectBlock block;

    //추가로 로컬 포지션 값을 들고있어야한다. 벽충돌이나 애니메이션 등의 원인으로 로컬포지션이 바뀔수 있으니 로컬포지션 복구
    //를 위해 들고 있음.
    Vector3 localPos_;

    public int distanceFromCamera = 10;

    #region Lifecycle

    protected override void OnMapActivated()
    {
        base.OnMapActivated();
        // Local position is recorded at activation and restored at each rotation start, undoing
        // offsets the overlay applied.
        localPos_ = transform.localPosition;
    }

    #endregion

    #region Event Handlers

    public override void OnRotationStart()
    {
        base.OnRotationStart();
        RestoreOverlay();
    }

    /// <summary>
    /// 타 게임개체들의 뷰타겟에 대한 필터링이 전부 끝난후 viewTarget를 검사해 오버레이를 만들어준다.
    /// </summary>
    /// <param name="viewType"></param>
    public override void OnObjectAfterCulled(ViewType viewType)
    {
        base.OnObjectAfterCulled(viewType);

        // The overlay is only applied while the linked block's collider is active.
        if (block != null && block.colliderActive)
        {
            MakeOverlay(viewType);
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// overlay 생성
    /// </summary>
    /// <param name="viewType"></param>
    private void MakeOverlay(ViewType viewType)
    {
        // Runs after every object has been culled, so the culling results are final by then.
        MapOverlayUtility.SetDistanceFromCamera(transform, viewType, distanceFromCamera);
    }

    /// <summary>
    /// 원래 위치로 복원
    /// </summary>
    private void RestoreOverlay()
    {
        transform.localPosition = localPos_;
    }

    #endregion
}
