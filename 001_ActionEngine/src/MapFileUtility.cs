/*
 * Builds the deco file path by placing the base file name plus ".deco.asset" in the base file's
 * directory.
 */
using UnityEngine;

public static class MapFileUtility
{
    public static string GetDecoFilePath(string baseFilePath)
    {
        string parentPath = PathUtil.GetDirectoryPath(baseFilePath);
        string fileName = PathUtil.GetFileName(baseFilePath);

        string result = parentPath + "/" + fileName + ".deco.asset";
        return result;
    }
}
