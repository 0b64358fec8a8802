// Stand-in for Google Play Games saved games (the SDK's saved-game client): plain, each slot is a file in a folder under Application.persistentDataPath.
using System;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Slots are files named after the slot in &lt;persistentDataPath&gt;/PlayGamesSavedGames.
    /// Requests need the player signed in and call back before they return. One device holds one
    /// copy of a slot, so there is never a conflict to resolve.
    /// </summary>
    internal sealed class FolderSavedGameClient : ISavedGameClient
    {
        readonly Func<bool> isSignedIn_;

        internal FolderSavedGameClient(Func<bool> isSignedIn)
        {
            isSignedIn_ = isSignedIn;
        }

        static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayGamesSavedGames"); }
        }

        /// <summary>
        /// Opens the slot, or a new empty one when it has never been written.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (!isSignedIn_())
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            if (string.IsNullOrEmpty(filename))
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            var path = Path.Combine(Folder, Uri.EscapeDataString(filename) + ".bin");
            completedCallback(SavedGameRequestStatus.Success, new Metadata(filename, path, true));
        }

        /// <summary>
        /// Gives the slot's bytes; a slot never written gives no bytes.
        /// </summary>
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            var slot = metadata as Metadata;
            if (slot == null || !slot.IsOpen)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            if (!isSignedIn_())
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            byte[] data;
            try
            {
                data = File.Exists(slot.Path) ? File.ReadAllBytes(slot.Path) : new byte[0];
            }
            catch (IOException)
            {
                completedCallback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            completedCallback(SavedGameRequestStatus.Success, data);
        }

        /// <summary>
        /// Writes the bytes and closes the slot; the callback gets a closed handle.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            var slot = metadata as Metadata;
            if (slot == null || !slot.IsOpen || updatedBinaryData == null)
            {
                completedCallback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            if (!isSignedIn_())
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            try
            {
                Directory.CreateDirectory(Folder);
                File.WriteAllBytes(slot.Path, updatedBinaryData);
            }
            catch (IOException)
            {
                completedCallback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            slot.IsOpen = false;
            completedCallback(SavedGameRequestStatus.Success, new Metadata(slot.Filename, slot.Path, false));
        }

        sealed class Metadata : ISavedGameMetadata
        {
            internal Metadata(string filename, string path, bool isOpen)
            {
                Filename = filename;
                Path = path;
                IsOpen = isOpen;
            }

            public bool IsOpen { get; internal set; }
            public string Filename { get; private set; }
            internal string Path { get; private set; }
        }
    }
}
