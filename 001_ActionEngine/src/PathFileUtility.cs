/*
 * Turns a list whose first three elements are numbers into an IntCoord, reading x, y and z in
 * order.
 */
using System;
using System.Collections.Generic;

public static class PathFileUtility {
	public static IntCoord GetIntCoord(List<object> pos) {
		int x = Convert.ToInt32(pos[0]);
		int y = Convert.ToInt32(pos[1]);
		int z = Convert.ToInt32(pos[2]);

		return new IntCoord(x, y, z);
	}
}
