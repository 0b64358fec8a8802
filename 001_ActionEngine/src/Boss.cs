using UnityEngine;

/// <summary>
/// The pooled boss of boss levels. Each world has its own look: SetupModel shows that world's
/// model (worlds past the last reuse the last one) and hides the others.
/// </summary>
public sealed class Boss : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private GameObject[] worldModels = new GameObject[0];

    public Animator Animator
    {
        get { return animator; }
    }

    public void SetupModel(int world)
    {
        var index = Mathf.Clamp(world - 1, 0, worldModels.Length - 1);
        for (int i = 0; i < worldModels.Length; ++i)
        {
            worldModels[i].SetActive(i == index);
        }
    }
}
