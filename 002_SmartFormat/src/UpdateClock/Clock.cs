using System.Collections.Generic;
using UnityEngine;

namespace UpdateClock {
	/// <summary>
	/// Calls its listeners once per frame with the frame's game time (Time.deltaTime). Listeners
	/// belong to the scene that was active when they were added and are dropped with it.
	/// </summary>
	public static class Clock {
		static Ticker ticker_;

		public static void Listen( UpdateFunc func ) {
			if ( ticker_ == null ) {
				ticker_ = new GameObject( "UpdateClock" ).AddComponent<Ticker>();
			}
			ticker_.listeners.Add( func );
		}

		sealed class Ticker : MonoBehaviour {
			internal readonly List<UpdateFunc> listeners = new List<UpdateFunc>();

			void Update() {
				// A listener added during the call waits for the next frame.
				var count = listeners.Count;
				var deltaTime = Time.deltaTime;
				for ( int i = 0; i < count; ++i ) {
					listeners[i]( deltaTime );
				}
			}
		}
	}
}
