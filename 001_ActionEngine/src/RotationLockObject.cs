/// <summary>
/// StageLock 출현 타이밍에 맞춰 회전잠금이 해제되는것
/// 이벤트성이 강한 연출로 쓰이므로, 한번 배치되면 제거되지 않음. 고로 상태위험 체크 불필요
/// </summary>
public class RotationLockObject : FunctionalObject
{
    /// <summary>
    /// Rotation stays locked from map activation until Unlock or deactivation.
    /// </summary>
    private LockInstance lockInst_;
    private bool unlocked_;

	protected override void OnMapActivated()
	{
		base.OnMapActivated();
        lockInst_ = GameContext.DragController.ControlLock.Acquire("StageLock");
	}

    protected override void OnMapDeactivated()
    {
        base.OnMapDeactivated();
        Unlock();
    }

    public void Unlock()
    {
        // Guard so the lock is released only once, whether Unlock runs first or deactivation does.
        if (unlocked_)
            return;
        unlocked_ = true;
        // Assumes activation ran before; otherwise lockInst_ is null here.
        lockInst_.Release();
    }
}
