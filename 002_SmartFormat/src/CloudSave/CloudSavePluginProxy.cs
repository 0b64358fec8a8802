/*
 * Declares a cloud-save plugin contract whose operations report back through callbacks;
 * BaseHandler carries an error string, LoadHandler delivers a SavedGame array, and Load takes
 * separate success and failure handlers.
 */
namespace CloudSave {
	public delegate void LoadHandler( SavedGame[] savedGames );
	public delegate void BaseHandler( string errorCanNull );
	
	public interface ICloudSavePluginProxy {
		void Authenticate( BaseHandler onComplete );
		void Initialize();
		bool IsAuthenticated();
		void Load(LoadHandler onSuccess, BaseHandler onFailure);
		void Save( string name, byte[] data, BaseHandler onComplete );
		void Delete( string name, BaseHandler onComplete );
		void ResolveConflicts( string name, byte[] data, BaseHandler onComplete );
	}
}
