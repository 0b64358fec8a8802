using UnityEngine;
using UnityEngine.UI;
using UnityEditor;

[System.Serializable]
public class CloudBrush
{
    public GameObject cloud;                 // 구름 프리팹
    public int iteration = 100;              // 긴 줄 방향(ultra) 쪽으로 몇 개 배치할지 횟수
    public float spread = 3.0f;              // 가로 직경
    public float minScale = 1.0f;            // 최소 스케일
    public float maxScale = 1.0f;            // 최대 스케일
    public float minAlpha = 1.0f;            // 구름 최소 투명도
    public float maxAlpha = 1.0f;            // 구름 최대 투명도
}
