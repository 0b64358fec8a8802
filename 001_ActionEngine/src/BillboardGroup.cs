/*
 * Turns a group of map objects to face the view camera about the vertical axis. OnInit caches the
 * camera transform and starts a coroutine that runs each frame. It changes the rotation only while
 * the scene reports it is rotating, then raises OnBillboardUpdate with this transform. A view type
 * change snaps the rotation to that view's fixed angle.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 캐릭터, 퍼즐 등의 항상 cameraView에 맞추어 표시되어야 하는 대상을 묶습니다.
/// </summary>
public class BillboardGroup : MapObjectGroupBase
{
    public event Action<Transform> OnBillboardUpdate;

    Transform looking_;
    MapObject[] childs_;

    protected override void OnInit()
    {
        base.OnInit();
        transform.rotation = Quaternion.identity;

        looking_ = ViewCamera.instance.transform;
        StartCoroutine(DoUpdateBillboard());
    }

	protected override void OnViewTypeChange(ViewType viewType, bool changed)
	{
		base.OnViewTypeChange(viewType, changed);

        this.transform.rotation = Quaternion.Euler(viewType.GetAngleFrom());
	}

    IEnumerator DoUpdateBillboard()
    {
        while (true) {
            yield return null;
            if (!GameScene.instance.IsRotating) {
                continue;
            }

            var angle = Quaternion.LookRotation(looking_.forward, Vector3.up);

            // Zeroing the quaternion's x and z leaves only its y and w, which keeps the turn about
            // the vertical axis.
            angle.x = 0;
            angle.z = 0;
            transform.rotation = angle;

            if (OnBillboardUpdate != null) {
                OnBillboardUpdate(transform);
            }
        }
    }
}
