using UnityEngine;

/// <summary>
/// Put on a rigidbody's object to decide which ray hits on it count for the character
/// controller. The base accepts every hit.
/// </summary>
public class RaycastFilter : MonoBehaviour
{
    public virtual bool Filter(Ray ray, RaycastHit hitInfo, float distance)
    {
        return true;
    }
}
