/*
 * Runs in edit mode to pair a Map component with a base map file and an optional decoration file.
 * Each editor Update renames the GameObject after the base file, or marks it as having no file or
 * no deco. Load and Save go through MapFileSerialization and return false, doing nothing, when no
 * base file is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public sealed class MapEdit : MonoBehaviour {
	public Map Map {
		// Looked up on every access, so it reflects whatever Map component is currently attached.
		get { return GetComponent<Map>(); }
	}
	
	public MapFile baseFile, decoFile;
	
	public bool isActiveInMultiple = true;
	public bool isActiveInSolo = false;

	public bool IsActive(bool inSoloMode) {
		if (inSoloMode) return isActiveInSolo;
		return isActiveInMultiple;
	}
	
	public int __index_dontTouch;
	
	void Update() {
		if (baseFile == null) {
			SetGameObjectName("* no file *");
			
		} else {
			string name = baseFile.name;
			if (decoFile == null) name += " (no deco)";
			SetGameObjectName(name);
		}
	}
	
	void SetGameObjectName(string name) {
		// Skipping the assignment when unchanged avoids rewriting the name on every editor Update.
		if (gameObject.name == name) return;
		gameObject.name = name;
	}
	
	public void Close() {
		// DestroyImmediate is used because Destroy cannot be used in edit mode.
		DestroyImmediate(gameObject);
	}
	
	public bool Load() {
		if (baseFile == null) return false;
		MapFileSerialization.Deserialize(Map, baseFile, decoFile);
		return true;
	}
	
	public bool Save() {
		if (baseFile == null) return false;
		MapFileSerialization.Serialize(Map, baseFile, decoFile);
		return true;
	}
}
