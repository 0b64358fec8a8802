/*
 * Bit values where HasSymbolAndMatch, 1 + 2 = 3, sets both bits.
 */
using UnityEngine;

internal enum MatchState {
	HasSymbol = 1,
	HasMatch = 2,
	HasSymbolAndMatch = HasSymbol + HasMatch
}
