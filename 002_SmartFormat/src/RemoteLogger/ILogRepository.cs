/*
 * Stores log entries as string-keyed dictionaries, with Fetch and Clear taking an int index of the
 * same type GetLastIdx returns.
 */
using System.Collections.Generic;

namespace RemoteLogger {
	public interface ILogRepository {
		void Initialize();
		void Destroy();
		string GetPersistentId();
		int GetLastIdx();
		List<Dictionary<string, object>> Fetch( int lastIdx );
		void Clear( int lastIdx );
		void Put( Dictionary<string, object> logData );
	}
}
