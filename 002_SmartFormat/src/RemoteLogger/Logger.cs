using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;
using UnityEngine;

namespace RemoteLogger {
	/// <summary>
	/// Collects the app's log events. Each event is a row (idx, session_id, time_utc, category,
	/// action, value, label) put in the repository, numbered on from the repository's last row.
	/// TrySubmitLogs posts the rows kept so far to the log server as one JSON object
	/// { "persistent_id": ..., "logs": [rows] }.
	/// </summary>
	public sealed class Logger {
		/// <summary>
		/// The app's logger, set up at boot (GameManager).
		/// </summary>
		public static Logger Instance { get; set; }

		readonly ILogRepository repository_;
		readonly string serverUrl_;
		readonly WWWClient client_;
		int lastIdx_;
		bool submitting_;

		public Logger( ILogRepository repository, string serverUrl, WWWClient client ) {
			repository_ = repository;
			serverUrl_ = serverUrl;
			client_ = client;
			SessionId = Guid.NewGuid().ToString();
			repository_.Initialize();
			PersistentId = repository_.GetPersistentId();
			lastIdx_ = repository_.GetLastIdx();
		}

		/// <summary>
		/// Identifies the install, as long as the repository keeps it.
		/// </summary>
		public string PersistentId { get; private set; }

		/// <summary>
		/// New for every logger, that is for every run of the app.
		/// </summary>
		public string SessionId { get; private set; }

		public void LogEvent( string category, string action, object value = null, string label = null ) {
			repository_.Put( new Dictionary<string, object> {
				{ "idx", ++lastIdx_ },
				{ "session_id", SessionId },
				{ "time_utc", DateTime.UtcNow.ToString( "o" ) },
				{ "category", category },
				{ "action", action },
				{ "value", value },
				{ "label", label },
			} );
		}

		/// <summary>
		/// Sends the rows kept so far, unless a send is still on its way. The rows that the server
		/// took are cleared; a failed send keeps them for the next try.
		/// </summary>
		public void TrySubmitLogs() {
			if ( submitting_ ) {
				return;
			}
			var lastIdx = lastIdx_;
			var rows = repository_.Fetch( lastIdx );
			if ( rows.Count == 0 ) {
				return;
			}

			var body = Encoding.UTF8.GetBytes( Json.Serialize( new Dictionary<string, object> {
				{ "persistent_id", PersistentId },
				{ "logs", rows },
			} ) );
			var headers = new Dictionary<string, string> {
				{ "Content-Type", "application/json" },
			};
			submitting_ = true;
			client_.Send( new WWW( serverUrl_, body, headers ), www => {
				submitting_ = false;
				if ( string.IsNullOrEmpty( www.error ) ) {
					repository_.Clear( lastIdx );
				}
			} );
		}
	}
}
