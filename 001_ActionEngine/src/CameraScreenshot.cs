using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves what the camera on this object renders as a PNG file, for sharing.
/// </summary>
[RequireComponent(typeof(Camera))]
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
        StartCoroutine(Capture(width, height, savePath, antiAliasing, onComplete));
    }

    private IEnumerator Capture(int width, int height, string savePath, int antiAliasing, Action onComplete)
    {
        yield return new WaitForEndOfFrame();

        // Render the camera into a texture of the shot's size instead of the screen.
        var cam = GetComponent<Camera>();
        var renderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
        renderTexture.antiAliasing = antiAliasing;
        var orgTarget = cam.targetTexture;
        cam.targetTexture = renderTexture;
        cam.Render();
        cam.targetTexture = orgTarget;

        // Read its pixels back.
        var orgActive = RenderTexture.active;
        RenderTexture.active = renderTexture;
        var shot = new Texture2D(width, height, TextureFormat.RGBA32, false, false);
        shot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        shot.Apply();
        RenderTexture.active = orgActive;

        var directory = Path.GetDirectoryName(savePath);
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }
        File.WriteAllBytes(savePath, shot.EncodeToPNG());
        Destroy(shot);
        Destroy(renderTexture);

        if (onComplete != null)
        {
            onComplete();
        }
    }
}
