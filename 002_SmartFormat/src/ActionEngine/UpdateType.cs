/*
 * Flags enum so update kinds combine bitwise, e.g. NORMAL|FIXED equals 5.
 */
using System;

namespace ActionEngine {
	[Flags]
	public enum UpdateType {
		NONE     = 0,
		NORMAL   = 1,
		UNSCALED = 2,
		FIXED    = 4,
	}
}
