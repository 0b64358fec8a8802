using System;
using System.Collections.Generic;

namespace RemoteLogger {
	/// <summary>
	/// Collects the app's log events. Each event is a row (idx, session_id, time_utc, category,
	/// action, value, label) handed to the repository when one is given, and kept in memory
	/// otherwise. No log server is set up, so TrySubmitLogs finds nowhere to send them and keeps
	/// them.
	/// </summary>
	public sealed class Logger {
		static Logger instance_;

		readonly ILogRepository repository_;
		readonly List<Dictionary<string, object>> pending_ = new List<Dictionary<string, object>>();
		readonly string persistentId_;
		int lastIdx_;

		/// <summary>
		/// The app's logger; until one is set, a logger without a repository is made on first use.
		/// </summary>
		public static Logger Instance {
			get {
				if ( instance_ == null ) {
					instance_ = new Logger( null );
				}
				return instance_;
			}
			set { instance_ = value; }
		}

		/// <summary>
		/// With a repository, the persistent id and the row numbering come from it.
		/// </summary>
		public Logger( ILogRepository repository ) {
			repository_ = repository;
			SessionId = Guid.NewGuid().ToString();
			if ( repository_ != null ) {
				repository_.Initialize();
				persistentId_ = repository_.GetPersistentId();
				lastIdx_ = repository_.GetLastIdx();
			} else {
				persistentId_ = Guid.NewGuid().ToString();
			}
		}

		/// <summary>
		/// Identifies the install as far as the repository keeps it; without one, this run.
		/// </summary>
		public string PersistentId {
			get { return persistentId_; }
		}

		/// <summary>
		/// New for every logger, that is for every run of the app.
		/// </summary>
		public string SessionId { get; private set; }

		public void LogEvent( string category, string action, object value = null, string label = null ) {
			var row = new Dictionary<string, object> {
				{ "idx", ++lastIdx_ },
				{ "session_id", SessionId },
				{ "time_utc", DateTime.UtcNow.ToString( "o" ) },
				{ "category", category },
				{ "action", action },
				{ "value", value },
				{ "label", label },
			};

			if ( repository_ != null ) {
				repository_.Put( row );
			} else {
				pending_.Add( row );
			}
		}

		/// <summary>
		/// Sending needs a log server, and none is set up here: the rows stay where they are kept.
		/// </summary>
		public void TrySubmitLogs() {
		}
	}
}
