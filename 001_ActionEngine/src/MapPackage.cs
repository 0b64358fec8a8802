/*
 * Describes where a map's base, decoration and path resources live, and loads them into a
 * MapPackage. Regular maps use the Map and PathFiles folders. Special maps use SpecialMaps and
 * carry no path location. MapPackageLoader hands each location to Resources.Load or PathFileLoader
 * and bundles the three results.
 */
using UnityEngine;

public struct MapPackageUri
{
	public string basePath;
	public string decoPath;
	public string pathPath;

	public static MapPackageUri CreateDefault(string name)
	{
		// For example, "Level1" gives "Map/Level1", "Map/Level1.deco" and "PathFiles/Level1_path".
		return new MapPackageUri { 
			basePath = "Map/" + name,
			decoPath = "Map/" + name + ".deco",
			pathPath = "PathFiles/" + name + "_path",
		};
	}

	public static MapPackageUri CreateForSpecialMap(string name)
	{
		return new MapPackageUri {
			basePath = "SpecialMaps/" + name,
			decoPath = "SpecialMaps/" + name + ".deco",
			pathPath = null,
		};
	}
}

public sealed class MapPackage
{
	public MapFile baseFile;
	public MapFile decoFile;
	public PathFile pathFile;
	/// <summary>
	/// This starts at -1, and Create never sets it.
	/// </summary>
	public int caseSelection = -1;

	/// <summary>
	/// The private constructor makes Create the only way to build a package outside this class.
	/// </summary>
	MapPackage()
	{
	}

	public static MapPackage Create(MapFile baseFile, MapFile decoFile, PathFile pathFile)
	{
		return new MapPackage {
			baseFile = baseFile,
			decoFile = decoFile,
			pathFile = pathFile,
		};
	}
}


public static class MapPackageLoader
{
	public static MapPackage LoadFromResource(MapPackageUri uri)
	{
		MapFile baseFile = Resources.Load<MapFile>(uri.basePath);
		MapFile decoFile = Resources.Load<MapFile>(uri.decoPath);
		PathFile pathFile = PathFileLoader.FromByteResource(uri.pathPath);

		return MapPackage.Create(baseFile, decoFile, pathFile);
	}
}
