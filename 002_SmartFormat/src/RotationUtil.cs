/*
 * Angle helpers for Euler rotations in degrees: they wrap angles into 0..360 and snap the y
 * (lateral) angle to a multiple of 90. Both snapping methods compute the offset on the normalized
 * y but add it to the raw y, so whole turns in the input survive. Snapping acts only when x and y
 * are within the given tolerances and otherwise returns its input, while GetAlignedAngle always
 * picks the nearest multiple.
 */
using UnityEngine;

public class RotationUtil
{
    /// <summary>
    /// The difference is taken as a plain number with no wrap-around, so 359 and 1 are 358 apart.
    /// </summary>
    static bool IsInRange(float srcAngle, float basisAngle, float threshold)
    {
        float angle = srcAngle - basisAngle;
        float absAngle = Mathf.Abs(angle);
        if (absAngle > threshold) return false;
        return true;
    }


    public static Vector3 Snapping(Vector3 angle, float loweastAngle, float threshold)
    {
        float lateralAngle = angle.y;
        float normalizedAngle = GetNormalizedAngle(angle.y);
        float normalizedVerticalAngle = GetNormalizedAngle(angle.x);

        // The input comes back unchanged when x, once normalized to 0..360, is more than
        // loweastAngle above 0.
        if(!IsInRange(normalizedVerticalAngle, 0, loweastAngle))
        {
            return angle;
        }

        // Targets are tried in order and the first one within threshold wins; 360 is listed
        // because a value just below 360 is far from 0. E.g. y=-268 normalizes to 92, and with
        // threshold 5 the result is -268 + (90-92) = -270.
        if (IsInRange(normalizedAngle, 0, threshold))
        {
            lateralAngle += 0 - normalizedAngle;
        }
        else if (IsInRange(normalizedAngle, 90, threshold))
        {
            lateralAngle += 90 - normalizedAngle;
        }
        else if (IsInRange(normalizedAngle, 180, threshold))
        {
            lateralAngle += 180 - normalizedAngle;
        }
        else if (IsInRange(normalizedAngle, 270, threshold))
        {
            lateralAngle += 270 - normalizedAngle;
        }
        else if (IsInRange(normalizedAngle, 360, threshold))
        {
            lateralAngle += 360 - normalizedAngle;
        }
        else
        {
            return angle;
        }


        // After a snap, x is replaced by loweastAngle and z is zeroed.
        return new Vector3(loweastAngle, lateralAngle, 0);
    }

    public static float GetNormalizedAngle(float angle)
    {
        // Adding whole turns lands the angle near 360, so the remainder below is never negative:
        // -200 gains 720 to become 520, and 520 % 360 gives 160.
        angle += Mathf.Round(-(angle - 360.0f) / 360.0f) * 360.0f;
        // 0 ~ 360
        return angle % 360.0f;
    }

    public static Vector3 GetNormalizedAngle(Vector3 angle)
    {
        return new Vector3(GetNormalizedAngle(angle.x), GetNormalizedAngle(angle.y), GetNormalizedAngle(angle.z));
    }

    public static Vector3 GetAlignedAngle(Vector3 angle)
    {
        float lateralAngle = angle.y;
        float normalizedAngle = GetNormalizedAngle(lateralAngle);

        // Each 90-degree band is centred on its target, and 315 or more goes to 360; e.g. y=400
        // normalizes to 40 and becomes 360.
        if (normalizedAngle >= 0 && normalizedAngle < 45)
        {
            lateralAngle += 0 - normalizedAngle;
        }
        else if (normalizedAngle >= 45 && normalizedAngle < 135)
        {
            lateralAngle += 90 - normalizedAngle;
        }
        else if (normalizedAngle >= 135 && normalizedAngle < 225)
        {
            lateralAngle += 180 - normalizedAngle;
        }
        else if (normalizedAngle >= 225 && normalizedAngle < 315)
        {
            lateralAngle += 270 - normalizedAngle;
        }
        else
        {
            lateralAngle += 360 - normalizedAngle;
        }

        // Unlike Snapping, x and z are always zeroed here.
        return new Vector3(0, lateralAngle, 0);
    }
}
