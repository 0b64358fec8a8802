/*
 * Builds a PathFile either from a binary TextAsset in Resources or from parsed JSON. For JSON,
 * each entry of "cases" becomes one PathData. It gets path stats keyed by cookie count, the
 * actions of its last path as best-path actions, small cookie positions, object indices and dead
 * nodes. A separate path, "path_for_hint" or a fallback, then supplies the file-wide hint actions
 * and the big-cookie-only PathInfo. Required keys are read with the indexer and direct casts, so a
 * missing key or a wrong type throws instead of returning null.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public static class PathFileLoader
{
    public static PathFile FromByteResource(string path)
    {
        var textAsset = Resources.Load<TextAsset>(path);
        // A missing resource gives null rather than an empty PathFile.
        if (textAsset == null) return null;
        var pathFile = new PathFile();
        pathFile.Deserialize(textAsset.bytes);
        return pathFile;
    }

    public static PathFile FromJson(string json) 
    {
        var dict = Json.Deserialize(json) as Dictionary<string, object>;
        // JSON whose root is not an object, such as an array, gives null.
        if (dict == null) return null;
        return FromDict(dict);
    }

    public static PathFile FromDict(Dictionary<string, object> dict)
    {
        var pathFile = new PathFile();

        var cases = dict["cases"] as List<object>;
        for (int caseIdx = 0; caseIdx < cases.Count; ++caseIdx)
        {
            var pathData = new PathData();
            var case_ = cases[caseIdx] as Dictionary<string, object>;
            var paths = case_["paths"] as List<object>;

            for (int pathIdx = 0; pathIdx < paths.Count; ++pathIdx)
            {
                var pathObj = paths[pathIdx] as Dictionary<string, object>;
                // Entries that are not objects are skipped here. The best-path step below still
                // casts the last entry directly.
                if (pathObj == null) continue;

                var pathInfo = _MakePathInfo(pathObj);
                // The cookie count is read a second time, outside the PathInfo, so PathData can
                // index each path by how many cookies it collects.
                var cookieCount = System.Convert.ToInt32(pathObj["cookie_cnt"]);
                pathData.AddPathInfo(cookieCount, pathInfo);
            }

            // Last path is best path
            var hintActions = (List<object>) ((Dictionary<string, object>) paths.Last())["actions"];
            foreach (var actionObj in hintActions) 
            {
                var hintAction = ParseHintAction(actionObj as string);
                pathData.AddBestPathAction(hintAction);
            }

            var cookiePosList = case_["small_cookies"] as List<object>;
            for (int i = 0; i < cookiePosList.Count; ++i)
            {
                var cookiePosObj = cookiePosList[i] as List<object>;
                pathData.AddCookiePos(PathFileUtility.GetIntCoord(cookiePosObj));
            }

            // These object maps and "dead_nodes" come from the top-level dictionary, not from the
            // case. Every case therefore gets the same positions. A missing map is passed as null
            // and skipped by _AddObjIdxs.
            _AddObjIdxs(pathData, "ice", dict.GetValue("ice_no_map", (List<object>) null));
            _AddObjIdxs(pathData, "jail", dict.GetValue("jail_no_map", (List<object>) null));
            _AddObjIdxs(pathData, "portal", dict.GetValue("portal_no_map", (List<object>) null));
            _AddObjIdxs(pathData, "switch", dict.GetValue("switch_no_map", (List<object>) null));

            var deadNodeObjs = dict["dead_nodes"] as List<object>;
            for (int i = 0; i < deadNodeObjs.Count; ++i)
            {
                var deadNode = MapNodeState.FromString(deadNodeObjs[i] as string);
                pathData.AddDeadNode(deadNode);
            }

            pathFile.AddPathData(pathData);
        }

        var specialPathObj = dict.GetDictionary("path_for_hint");
        // Without "path_for_hint", the last path of the first case is used. In that situation
        // there must be at least one case, or cases[0] throws.
        if (specialPathObj == null) 
        {
            Debug.LogWarning("Failed to find 'path_for_hint', " +
                "It will use alternative path");
            var firstCase = cases[0] as Dictionary<string, object>;
            var firstPaths = firstCase.GetList("paths");
            specialPathObj = firstPaths.Last() as Dictionary<string, object>;
        }

        var actions = specialPathObj.GetList("actions");
        // A hint path with no "actions" list leaves the file's hint actions empty. _MakePathInfo
        // below still reads "actions" with a direct cast.
        if (actions != null) 
        {
            foreach (var actionObj in actions) 
            {
                var hintAction = ParseHintAction(actionObj as string);
                pathFile.AddHintAction(hintAction);
            }
        }

        var bigCookieOnlyPathInfo = _MakePathInfo(specialPathObj);
        pathFile.SetBigCookieOnlyPathInfo(bigCookieOnlyPathInfo);

        return pathFile;
    }

    /// <summary>
    /// Converts one path object into a PathInfo. The counts go through Convert, so JSON numbers
    /// parsed as long or double are accepted.
    /// </summary>
    private static PathInfo _MakePathInfo(Dictionary<string, object> pathObj)
    {
        var cookieCount = System.Convert.ToInt32(pathObj["cookie_cnt"]);
        var smallCookieCount = System.Convert.ToInt32(pathObj["small_cookie_cnt"]);
        var moveCount = System.Convert.ToInt32(pathObj["move_cnt"]);
        var rotateCount = System.Convert.ToInt32(pathObj["rotate_cnt"]);
        var time = System.Convert.ToSingle(pathObj["time"]);
        var actions = (List<object>) pathObj["actions"];
        // The last action decides finishedWithRotation through a case-insensitive "AR" prefix:
        // "AR2" or "ar1" gives true, and "A=>" gives false. An empty actions list throws here.
        var lastAction = (string) actions.Last();

        return new PathInfo
        {
            bigCookieCount = cookieCount,
            smallCookieCount = smallCookieCount,
            bestStep = moveCount,
            bestRotation = rotateCount,
            bestTime = time,
            finishedWithRotation = lastAction.StartsWith("AR", System.StringComparison.InvariantCultureIgnoreCase)
        };
    }

    /// <summary>
    /// Maps each known action string to its enum value. Any other string, including null, throws
    /// InvalidDataException, so one unknown action aborts the whole load.
    /// </summary>
    private static PathHintAction ParseHintAction(string hintAction)
    {
        if (hintAction == "A=>") return PathHintAction.RIGHT;
        if (hintAction == "A<=") return PathHintAction.LEFT;

        if (hintAction == "AR1") return PathHintAction.ROTATE_1;
        if (hintAction == "AR2") return PathHintAction.ROTATE_2;
        if (hintAction == "AR3") return PathHintAction.ROTATE_3;

        if (hintAction == "POR") return PathHintAction.PORTAL;
        if (hintAction == "STY") return PathHintAction.STAY;

        throw new Unity.IO.Compression.InvalidDataException("Invalid Hint Action: " + hintAction);
    }

    private static void _AddObjIdxs(PathData pathData, string objType, List<object> objPosList) 
    {
        if (objPosList == null) return;
        for (int i = 0; i < objPosList.Count; ++i) 
        {
            var objPosObj = objPosList[i] as List<object>;
            var objPos = PathFileUtility.GetIntCoord(objPosObj);
            // The position's index within its list is passed along with the position, so the order
            // of entries in the JSON array matters.
            pathData.AddObjIdx(objType, objPos, i);
        }
    }
}
