/*
 * Shows one mascot of a set on a board, with a 3D mesh whose position, rotation and scale come
 * from SetModel. SetActive switches the board sprite and color tint and decides whether the model
 * spins. Update reapplies the rotation every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class HiddenLevelMascot : MonoBehaviour
{
    [SerializeField] private Image boardImg;
    [SerializeField] private MeshFilter meshFilter;
    [SerializeField] private Transform modelTr;
    [SerializeField] private Transform modelRotateTr;
    [SerializeField] private ColorMultiplier colorMultiplier;

    [SerializeField, Header("Resources")] private Sprite boardInactiveSpr;
    [SerializeField] private Sprite boardActiveSpr;

    private bool isActive_;

    public void SetModel(Mesh mesh, Vector3 position, Vector3 rotation, Vector3 scale)
    {
        meshFilter.sharedMesh = mesh;
        modelTr.localPosition = position;
        modelTr.localEulerAngles = rotation;
        modelTr.localScale = scale;
    }

    public void SetActive(bool active)
    {
        boardImg.sprite = active ? boardActiveSpr : boardInactiveSpr;
        // Inactive keeps the green, blue and alpha channels at 1 but sets red to 0.
        colorMultiplier.color = active ? new Color(1, 1, 1, 1) : new Color(0, 1, 1, 1);
        isActive_ = active;

        UpdateRotation();
    }

    private void Update()
    {
        UpdateRotation();
    }

    private void UpdateRotation()
    {
        if (isActive_)
        {
            // Turns 360/8 = 45 degrees per second, one full turn every 8 seconds. It uses unscaled
            // time, so spinning continues when timeScale is 0, and the angle depends only on the
            // clock, so all active mascots turn in step.
            modelRotateTr.localRotation = Quaternion.Euler(0, Time.unscaledTime * 360.0f / 8.0f, 0);
        }
        else
        {
            // Inactive models snap back to no rotation instead of freezing mid-turn.
            modelRotateTr.localRotation = Quaternion.identity;
        }
    }
}
