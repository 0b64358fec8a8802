using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves what the camera on this object renders as a PNG file, for sharing. The plain build renders
/// nothing, so the image is the camera's clear color (transparent without a camera).
/// </summary>
public sealed class CameraScreenshot : MonoBehaviour
{
    /// <summary>
    /// Accent color of this shot's backdrop, for UI drawn around it.
    /// </summary>
    public Color color1 = Color.white;

    /// <summary>
    /// Captures at the end of the current frame into a width x height PNG at savePath, then calls
    /// onComplete. antiAliasing is the sample count of the capture (1 = none). The object must be
    /// active.
    /// </summary>
    public void SaveScreenshot(int width, int height, string savePath, int antiAliasing, Action onComplete)
    {
        StartCoroutine(Capture(width, height, savePath, onComplete));
    }

    private IEnumerator Capture(int width, int height, string savePath, Action onComplete)
    {
        yield return new WaitForEndOfFrame();

        var cam = GetComponent<Camera>();
        var clear = cam != null ? cam.backgroundColor : new Color(0.0f, 0.0f, 0.0f, 0.0f);

        var directory = Path.GetDirectoryName(savePath);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // The plain build renders nothing: the shot is the camera's clear color.
        var shot = new Texture2D(width, height, TextureFormat.RGBA32, false, false);
        for (var y = 0; y < height; ++y)
        {
            for (var x = 0; x < width; ++x)
            {
                shot.SetPixel(x, y, clear);
            }
        }
        shot.Apply();
        File.WriteAllBytes(savePath, shot.EncodeToPNG());
        Destroy(shot);

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
