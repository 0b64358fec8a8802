// Stand-in for the iOS cloud save plugin's native side (a CloudSave.ICloudSavePluginProxy): plain, records are files in a folder under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace CloudSave
{
    /// <summary>
    /// Each record is the file &lt;persistentDataPath&gt;/CloudSave/&lt;name&gt;.sav; its
    /// modification date is the file's. Authentication always succeeds. Calls need Initialize
    /// and, except Authenticate, authentication, and call back before they return; errors are
    /// given as a message, success as null.
    /// </summary>
    internal sealed class FolderCloudSavePluginProxy : ICloudSavePluginProxy
    {
        const string EXTENSION = ".sav";

        bool initialized_;
        bool authenticated_;

        static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "CloudSave"); }
        }

        static string PathOf(string name)
        {
            return Path.Combine(Folder, Uri.EscapeDataString(name) + EXTENSION);
        }

        public void Initialize()
        {
            initialized_ = true;
        }

        public bool IsAuthenticated()
        {
            return authenticated_;
        }

        public void Authenticate(BaseHandler onComplete)
        {
            if (!initialized_)
            {
                Complete(onComplete, "Not initialized");
                return;
            }
            authenticated_ = true;
            Complete(onComplete, null);
        }

        public void Load(LoadHandler onSuccess, BaseHandler onFailure)
        {
            var error = CheckReady();
            if (error != null)
            {
                Complete(onFailure, error);
                return;
            }
            var games = new List<SavedGame>();
            try
            {
                if (Directory.Exists(Folder))
                {
                    foreach (var path in Directory.GetFiles(Folder, "*" + EXTENSION))
                    {
                        games.Add(new SavedGame
                        {
                            name = Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(path)),
                            data = File.ReadAllBytes(path),
                            modificationDate_utc = File.GetLastWriteTimeUtc(path),
                        });
                    }
                }
            }
            catch (IOException e)
            {
                Complete(onFailure, e.Message);
                return;
            }
            if (onSuccess != null)
            {
                onSuccess(games.ToArray());
            }
        }

        public void Save(string name, byte[] data, BaseHandler onComplete)
        {
            Write(name, data, onComplete);
        }

        public void Delete(string name, BaseHandler onComplete)
        {
            var error = CheckReady() ?? CheckName(name);
            if (error == null)
            {
                try
                {
                    File.Delete(PathOf(name));
                }
                catch (IOException e)
                {
                    error = e.Message;
                }
            }
            Complete(onComplete, error);
        }

        /// <summary>
        /// A folder holds one record per name, so there is never more than one version: the
        /// chosen data just becomes the record.
        /// </summary>
        public void ResolveConflicts(string name, byte[] data, BaseHandler onComplete)
        {
            Write(name, data, onComplete);
        }

        void Write(string name, byte[] data, BaseHandler onComplete)
        {
            var error = CheckReady() ?? CheckName(name);
            if (error == null && data == null)
            {
                error = "No data";
            }
            if (error == null)
            {
                try
                {
                    Directory.CreateDirectory(Folder);
                    File.WriteAllBytes(PathOf(name), data);
                }
                catch (IOException e)
                {
                    error = e.Message;
                }
            }
            Complete(onComplete, error);
        }

        string CheckReady()
        {
            if (!initialized_)
            {
                return "Not initialized";
            }
            if (!authenticated_)
            {
                return "Not authenticated";
            }
            return null;
        }

        static string CheckName(string name)
        {
            return string.IsNullOrEmpty(name) ? "No name" : null;
        }

        static void Complete(BaseHandler handler, string error)
        {
            if (handler != null)
            {
                handler(error);
            }
        }
    }
}
