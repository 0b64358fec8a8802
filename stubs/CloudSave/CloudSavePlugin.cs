// Stand-in for the iOS cloud save plugin (CloudSave.CloudSavePlugin): plain, hands every call to a proxy that keeps records as files.
namespace CloudSave
{
    public static class CloudSavePlugin
    {
        static readonly ICloudSavePluginProxy proxy_ = new FolderCloudSavePluginProxy();

        public static void Initialize()
        {
            proxy_.Initialize();
        }

        public static bool IsAuthenticated()
        {
            return proxy_.IsAuthenticated();
        }

        public static void Authenticate(BaseHandler onComplete)
        {
            proxy_.Authenticate(onComplete);
        }

        public static void Load(LoadHandler onSuccess, BaseHandler onFailure)
        {
            proxy_.Load(onSuccess, onFailure);
        }

        public static void Save(string name, byte[] data, BaseHandler onComplete)
        {
            proxy_.Save(name, data, onComplete);
        }

        public static void Delete(string name, BaseHandler onComplete)
        {
            proxy_.Delete(name, onComplete);
        }

        public static void ResolveConflicts(string name, byte[] data, BaseHandler onComplete)
        {
            proxy_.ResolveConflicts(name, data, onComplete);
        }
    }
}
