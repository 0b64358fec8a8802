/*
 * Shows a "+N" popup under a given transform, using objects from a pool. The static Play takes an
 * object from the default ObjectPool, places it at the pivot's origin, and returns that same
 * object to the pool when its ActionObject animation completes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class IncreaseEffect : MonoBehaviour
{
    [SerializeField] ActionObject actionObj;
    [SerializeField] Text numberText;

    public static void Play(Transform effectPivot, int number)
    {
        // The object is requested by the pool type name "IncreaseEffect" and must carry this
        // component.
        GameObject go = ObjectPool.Default.GetObjectForType("IncreaseEffect", false, true);

        go.transform.SetParent(effectPivot);
        go.transform.localPosition = Vector3.zero;

        var instance = go.GetComponent<IncreaseEffect>();
        instance.Play(number, () =>
        {
            ObjectPool.Default.PoolObject(go);
        });
    }

    public void Play(int number, System.Action onComplete)
    {
        // Positive numbers show as "+5", and negative ones as "+-5".
        numberText.text = "+" + number;

        actionObj.Create()
            .OnComplete(() => onComplete())
            .Play();
    }
}
