using UnityEngine;

/// <summary>
/// An id for this install, made once and kept in PlayerPrefs, so it stays until the app's data
/// is cleared.
/// </summary>
public static class DeviceID
{
    private const string PREF_KEY = "device_id";

    public static string DeviceIdentifier
    {
        get
        {
            var id = PlayerPrefs.GetString(PREF_KEY, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = System.Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(PREF_KEY, id);
                PlayerPrefs.Save();
            }
            return id;
        }
    }
}
