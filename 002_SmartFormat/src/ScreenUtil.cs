/*
 * Converts screen measures: mouse pixels into fractions of the screen size, and an orthographic
 * camera's size into a view width and height.
 */
using UnityEngine;

public class ScreenUtil
{
    public static Vector3 GetNormalizedMousePosition(Vector3 mousePosition)
    {
        Vector3 retval = mousePosition;
        retval.x /= Screen.width;
        retval.y /= Screen.height;
        return retval;
    }

    public static Vector2 GetOrthoScreenSize(Camera orthographicCamera)
    {
        // orthographic에서 viewport에서의 거리는 width * width_ratio / 2, height / 2 이다
        float width_ratio = (float)Screen.width / (float)Screen.height;
        // orthographicSize is half the vertical view, so this doubled value is the full height;
        // e.g. size 5 at 1920x1080 gives about 17.8 by 10.
        float halfHeight = orthographicCamera.orthographicSize * 2;
        return new Vector2(halfHeight * width_ratio, halfHeight);
    }
}
