/*
 * Keeps a map's content as JSON text inside an asset, in an older format (data_json, read as
 * SerializedMap) and a newer one (data_json2, read as SerializedMap2). Reading uses MiniJSON to
 * parse a top-level array and turns each dictionary into an object tree, recursing through
 * "childs". Writing walks the tree back into dictionaries and serializes them. GetData2 keeps its
 * parse result in cachedData_, and SetData2 clears that cache. SetData2 also empties data_json,
 * which switches GetDataVersion to 2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class MapFile : ScriptableObject
{
	/// <summary>
	/// Text in the older format. While it is non-empty, GetDataVersion reports 1.
	/// </summary>
	[HideInInspector]
	public string data_json;

	/// <summary>
	/// Text in the newer format, read by Parse and written by SetData2.
	/// </summary>
	[HideInInspector]
	public string data_json2;

	/// <summary>
	/// Holds the parsed tree between calls. As a private field without a serialization attribute,
	/// Unity does not store it in the asset, so it is rebuilt on first use.
	/// </summary>
	private SerializedMap2 cachedData_;

	[HideInInspector]
	public Quaternion scene_rotation = Quaternion.identity;

	[System.Obsolete]
	public SerializedMap GetData()
	{
		// Null or empty text gives an empty map, and the parser is never called.
		if (data_json == null || data_json.Length == 0)
		{
			return new SerializedMap(new SerializedMapObject[0]);
		}
		List<SerializedMapObject> list = new List<SerializedMapObject>();
		// The top level must be a JSON array, or this cast fails. Array entries that are not
		// objects are skipped.
		List<object> obj = (List<object>)MiniJSON.Json.Deserialize(data_json);
		foreach (object value in obj)
		{
			if (!(value is Dictionary<string, object> item))
			{
				continue;
			}
			SerializedMapObject serializedMapObject = ConvertToSerializedMapObject(item);
			if (serializedMapObject != null)
			{
				list.Add(serializedMapObject);
			}
		}
		return new SerializedMap(list.ToArray());
	}

	[System.Obsolete]
	public void SetData(SerializedMap data)
	{
		data_json = ConvertToJson(data);
	}

	/// <summary>
	/// The version depends only on data_json. Any non-empty older text gives 1. Otherwise the
	/// result is 2, even when data_json2 is empty as well.
	/// </summary>
	public int GetDataVersion()
	{
		if (data_json != null && data_json.Length > 0)
		{
			return 1;
		}
		return 2;
	}

	public bool HasVersion2()
	{
		return GetDataVersion() == 2;
	}

	public void SetData2(SerializedMap2 data)
	{
		// Emptying the older text makes later GetDataVersion calls return 2. Dropping the cache
		// makes the next GetData2 parse the new text.
		data_json = null;
		data_json2 = ConvertToJson(data);
		cachedData_ = null;
	}

	public SerializedMap2 GetData2()
	{
		// Every caller gets the same cached instance. Edits made to it are seen by later callers,
		// but they only reach data_json2 through SetData2.
		if (cachedData_ != null)
		{
			return cachedData_;
		}
		cachedData_ = Parse();
		return cachedData_;
	}

	private SerializedMap2 Parse()
	{
		if (data_json2 == null || data_json2.Length == 0)
		{
			return new SerializedMap2(new List<SerializedMapObject2>());
		}
		List<SerializedMapObject2> list = new List<SerializedMapObject2>();
		List<object> obj = (List<object>)MiniJSON.Json.Deserialize(data_json2);
		foreach (object value in obj)
		{
			if (!(value is Dictionary<string, object> item))
			{
				continue;
			}
			SerializedMapObject2 serializedMapObject = ConvertToSerializedMapObject2(item);
			if (serializedMapObject != null)
			{
				list.Add(serializedMapObject);
			}
		}
		return new SerializedMap2(list);
	}

	/// <summary>
	/// Each top-level child becomes one dictionary, so the output is a JSON array that Parse can
	/// read back.
	/// </summary>
	private static string ConvertToJson(SerializedMap2 data)
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		foreach (SerializedMapObject2 child in data.Childs)
		{
			list.Add(ConvertToDictionary(child));
		}
		return MiniJSON.Json.Serialize(list);
	}

	/// <summary>
	/// The keys name, objectType, localPosition, localScale, localRotation and props must be
	/// present, because the indexer throws on a missing key. Only "childs" may be absent. Position
	/// and scale need at least 3 numbers, and rotation needs 4.
	/// </summary>
	private static SerializedMapObject2 ConvertToSerializedMapObject2(Dictionary<string, object> item)
	{
		string text = item["name"] as string;
		string objectType = item["objectType"] as string;
		Vector3 localPosition = Vec3FromList(item["localPosition"] as IList<object>);
		Vector3 localScale = Vec3FromList(item["localScale"] as IList<object>);
		Quaternion localRotation = QtFromList(item["localRotation"] as IList<object>);
		// Props stay as the raw parsed dictionary. Its values are whatever MiniJSON produced and
		// are not converted to Unity types.
		Dictionary<string, object> props = item["props"] as Dictionary<string, object>;
		List<SerializedMapObject2> list = new List<SerializedMapObject2>();
		IList<object> obj = item["childs"] as IList<object>;
		if (obj != null)
		{
			foreach (object item2 in obj)
			{
				if (!(item2 is Dictionary<string, object> item3))
				{
					continue;
				}
				// Children are parsed recursively with the same rules, so a nested entry that
				// lacks a required key also throws.
				list.Add(ConvertToSerializedMapObject2(item3));
			}
		}
		return new SerializedMapObject2(text, objectType, localPosition, localScale, localRotation, props, list);
	}

	private static Dictionary<string, object> ConvertToDictionary(SerializedMapObject2 item)
	{
		// Rotation is written in x, y, z, w order, which is the order QtFromList passes to the
		// Quaternion constructor.
		Dictionary<string, object> dictionary = new Dictionary<string, object>
		{
			{ "name", item.name },
			{ "objectType", item.objectType },
			{
				"localPosition",
				new float[3] { item.localPosition.x, item.localPosition.y, item.localPosition.z }
			},
			{
				"localScale",
				new float[3] { item.localScale.x, item.localScale.y, item.localScale.z }
			},
			{
				"localRotation",
				new float[4] { item.localRotation.x, item.localRotation.y, item.localRotation.z, item.localRotation.w }
			},
			{ "props", item.props }
		};
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		if (item.childs != null)
		{
			foreach (SerializedMapObject2 child in item.childs)
			{
				list.Add(ConvertToDictionary(child));
			}
		}
		// "childs" is always written, as an empty list when there are none, so a reader always
		// finds an array.
		dictionary["childs"] = list;
		return dictionary;
	}

	[System.Obsolete]
	public static string ConvertToJson(SerializedMap data)
	{
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		SerializedMapObject[] childs = data.childs;
		foreach (SerializedMapObject item in childs)
		{
			list.Add(ConvertToDictionary(item));
		}
		return MiniJSON.Json.Serialize(list);
	}

	/// <summary>
	/// A missing list gives white. Otherwise the four entries are read as r, g, b, a.
	/// </summary>
	private static Color ColorFromList(IList<object> list)
	{
		if (list == null)
		{
			return Color.white;
		}
		return new Color(Convert.ToSingle(list[0]), Convert.ToSingle(list[1]), Convert.ToSingle(list[2]), Convert.ToSingle(list[3]));
	}

	private static Vector3 Vec3FromList(IList<object> list)
	{
		// Convert.ToSingle accepts whichever numeric type the parser produced for each entry.
		// Entries beyond the first three are ignored.
		return new Vector3(Convert.ToSingle(list[0]), Convert.ToSingle(list[1]), Convert.ToSingle(list[2]));
	}

	private static int[] IntArrayFromList(IList<object> list)
	{
		int[] array = new int[list.Count];
		for (int i = 0; i < list.Count; i++)
		{
			// Convert.ToInt32 accepts any numeric type the parser returns.
			array[i] = Convert.ToInt32(list[i]);
		}
		return array;
	}

	private static Quaternion QtFromList(IList<object> list)
	{
		return new Quaternion(Convert.ToSingle(list[0]), Convert.ToSingle(list[1]), Convert.ToSingle(list[2]), Convert.ToSingle(list[3]));
	}

	/// <summary>
	/// Older objects keep their properties as an array of {name, type, value}. The type strings
	/// "Vector3", "intArray" and "Color" turn a list value into a typed value. Any other type keeps
	/// the parsed value unchanged.
	/// </summary>
	[System.Obsolete]
	private static SerializedMapObject ConvertToSerializedMapObject(IDictionary<string, object> item)
	{
		string text = item["name"] as string;
		string objectType = item["objectType"] as string;
		Vector3 localPosition = Vec3FromList(item["localPosition"] as IList<object>);
		Vector3 localScale = Vec3FromList(item["localScale"] as IList<object>);
		Quaternion localRotation = QtFromList(item["localRotation"] as IList<object>);
		List<SerializableValue> list = new List<SerializableValue>();
		IList<object> obj = item["properties"] as IList<object>;
		if (obj != null)
		{
			foreach (object item2 in obj)
			{
				if (!(item2 is IDictionary<string, object> dictionary))
				{
					continue;
				}
				string text2 = dictionary["name"] as string;
				string text3 = dictionary["type"] as string;
				object obj2 = dictionary["value"];
				// The checks are separate ifs, but a type string can match only one of them, so a
				// value is converted at most once.
				if (text3 == "Vector3")
				{
					obj2 = Vec3FromList(obj2 as IList<object>);
				}
				if (text3 == "intArray")
				{
					obj2 = IntArrayFromList(obj2 as IList<object>);
				}
				if (text3 == "Color")
				{
					obj2 = ColorFromList(obj2 as IList<object>);
				}
				SerializableValue item3 = new SerializableValue(text2, obj2);
				list.Add(item3);
			}
		}
		List<SerializedMapObject> list2 = new List<SerializedMapObject>();
		IList<object> obj3 = item["childs"] as IList<object>;
		if (obj3 != null)
		{
			foreach (object item4 in obj3)
			{
				if (!(item4 is IDictionary<string, object> item5))
				{
					continue;
				}
				list2.Add(ConvertToSerializedMapObject(item5));
			}
		}
		return new SerializedMapObject(text, objectType, localPosition, localScale, localRotation, list.ToArray(), list2.ToArray());
	}

	/// <summary>
	/// Vector3 and Color values are flattened to float arrays. Every other value, including int
	/// arrays, goes to the serializer as it is. valType is written next to the value so that
	/// ConvertToSerializedMapObject can rebuild the typed value.
	/// </summary>
	[System.Obsolete]
	private static Dictionary<string, object> ConvertToDictionary(SerializedMapObject item)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["name"] = item.name;
		dictionary["objectType"] = item.objectType;
		dictionary["localPosition"] = new float[3] { item.localPosition.x, item.localPosition.y, item.localPosition.z };
		dictionary["localScale"] = new float[3] { item.localScale.x, item.localScale.y, item.localScale.z };
		dictionary["localRotation"] = new float[4] { item.localRotation.x, item.localRotation.y, item.localRotation.z, item.localRotation.w };
		List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
		if (item.properties != null)
		{
			SerializableValue[] array = item.properties;
			foreach (SerializableValue serializableValue in array)
			{
				string name = serializableValue.name;
				string valType = serializableValue.valType;
				object obj = serializableValue.GetValue();
				if (obj is Vector3 vector)
				{
					obj = new float[3] { vector.x, vector.y, vector.z };
				}
				if (obj is Color color)
				{
					obj = new float[4] { color.r, color.g, color.b, color.a };
				}
				list.Add(new Dictionary<string, object>
				{
					{ "name", name },
					{ "type", valType },
					{ "value", obj }
				});
			}
		}
		dictionary["properties"] = list;
		List<Dictionary<string, object>> list2 = new List<Dictionary<string, object>>();
		if (item.childs != null)
		{
			SerializedMapObject[] childs = item.childs;
			foreach (SerializedMapObject item2 in childs)
			{
				list2.Add(ConvertToDictionary(item2));
			}
		}
		dictionary["childs"] = list2;
		return dictionary;
	}
}
