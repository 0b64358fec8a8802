// Stand-in for the iOS cloud save plugin (CloudSave.SavedGame): one saved record as the plugin lists it.
using System;

namespace CloudSave
{
    public sealed class SavedGame
    {
        public string name;
        public byte[] data;
        public DateTime modificationDate_utc;
    }
}
