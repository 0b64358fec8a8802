using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniJSON;
using UnityEngine;

namespace RemoteLogger {
	/// <summary>
	/// Keeps the install's persistent id, the number of the last row put and the rows not yet
	/// cleared in one JSON file under persistentDataPath, written again on every change.
	/// </summary>
	public sealed class FileLogRepository : ILogRepository {
		string path_;
		string persistentId_;
		int lastIdx_;
		List<Dictionary<string, object>> rows_;

		/// <summary>
		/// Reads the file; without one, this is a new install with a new persistent id.
		/// </summary>
		public void Initialize() {
			path_ = Path.Combine( Application.persistentDataPath, "remote_logs.json" );
			var saved = File.Exists( path_ ) ? Json.Deserialize( File.ReadAllText( path_ ) ) as Dictionary<string, object> : null;
			if ( saved != null ) {
				persistentId_ = (string)saved["persistent_id"];
				lastIdx_ = Convert.ToInt32( saved["last_idx"] );
				rows_ = ( (List<object>)saved["rows"] ).Cast<Dictionary<string, object>>().ToList();
			} else {
				persistentId_ = Guid.NewGuid().ToString();
				lastIdx_ = 0;
				rows_ = new List<Dictionary<string, object>>();
				Save();
			}
		}

		/// <summary>
		/// Nothing is held open: every change is already in the file.
		/// </summary>
		public void Destroy() {
		}

		public string GetPersistentId() {
			return persistentId_;
		}

		public int GetLastIdx() {
			return lastIdx_;
		}

		/// <summary>
		/// The rows numbered up to lastIdx, oldest first.
		/// </summary>
		public List<Dictionary<string, object>> Fetch( int lastIdx ) {
			return rows_.Where( row => Convert.ToInt32( row["idx"] ) <= lastIdx ).ToList();
		}

		/// <summary>
		/// Drops the rows numbered up to lastIdx; the numbering goes on.
		/// </summary>
		public void Clear( int lastIdx ) {
			rows_.RemoveAll( row => Convert.ToInt32( row["idx"] ) <= lastIdx );
			Save();
		}

		/// <summary>
		/// The row's "idx" becomes the last number.
		/// </summary>
		public void Put( Dictionary<string, object> logData ) {
			rows_.Add( logData );
			lastIdx_ = Convert.ToInt32( logData["idx"] );
			Save();
		}

		void Save() {
			File.WriteAllText( path_, Json.Serialize( new Dictionary<string, object> {
				{ "persistent_id", persistentId_ },
				{ "last_idx", lastIdx_ },
				{ "rows", rows_ },
			} ) );
		}
	}
}
