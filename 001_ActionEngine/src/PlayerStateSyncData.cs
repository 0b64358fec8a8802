/*
 * Wraps a player state dump with the install id of the device that made it, a format version, the
 * app version and a UTC creation time, for moving state through cloud saves. Create builds one
 * from the live state. ToSerializable and Deserialize turn it into CryptoJson bytes and back using
 * matching key names. The install id is a GUID created once and kept in MiscPref, and the sync
 * operations compare it to tell this device's saves from other devices' saves.
 */
using System;
using System.Collections.Generic;
using Backpack;

public sealed class PlayerStateSyncData
{
    public int Version { get; private set; }
    public string AppVersion { get; private set; }
    public string InstallId { get; private set; }
    public DateTime CreatedDate_UTC { get; private set; }
    public Dictionary<string, object> StateSource { get; private set; }

    /// <summary>
    /// Private, so instances come only from Create or Deserialize.
    /// </summary>
    PlayerStateSyncData()
    {
    }

    public static string GetCurrentInstallId()
    {
        var pref = Locator.Resolve<PreferencesManager>();
        var misc = pref.GetPref<MiscPref>();
        var installId = misc.GetStringValue("sync_data_install_id", null);
        // The first call makes a GUID and stores it; it reaches disk only when the preferences are
        // saved and flushed.
        if (installId == null)
        {
            installId = Guid.NewGuid().ToString();
            misc.SetValue("sync_data_install_id", installId);
        }

        return installId;
    }

    /// <summary>
    /// Lets a caller replace the real install id, as the simulated sync does.
    /// </summary>
    public void InjectInstallId(string newInstallId)
    {
        InstallId = newInstallId;
    }

    public static PlayerStateSyncData Create(PlayerState playerState)
    {
        return new PlayerStateSyncData()
        {
            InstallId = GetCurrentInstallId(),
            Version = 3,
            AppVersion = UnityEngine.Application.version,
            CreatedDate_UTC = DateTime.UtcNow,
            StateSource = playerState.Dump(),
        };
    }

    public static PlayerStateSyncData Deserialize(byte[] encData)
    {
        var data = CryptoJson.Deserialize(encData) as Dictionary<string, object>;
        // A payload that is not a dictionary yields null; missing fields fall back to null or 0.
        if (data == null)
            return null;

        return new PlayerStateSyncData
        {
            InstallId = data.GetValue("installId", (string)null),
            Version = data.GetValue("version", 0),
            AppVersion = data.GetValue("appVersion", (string)null),
            CreatedDate_UTC = FastDateTime.Parse(data.GetValue("createdDate_utc", (string)null)),
            StateSource = data.GetValue("stateSource", (Dictionary<string, object>)null),
        };
    }

    public byte[] ToSerializable()
    {
        // These key names must match the ones read in Deserialize.
        return CryptoJson.Serialize(new Dictionary<string, object>()
        {
            { "installId", InstallId },
            { "version", Version },
            { "appVersion", AppVersion },
            { "createdDate_utc", FastDateTime.ToString(CreatedDate_UTC) },
            { "stateSource", StateSource },
        });
    }
}
