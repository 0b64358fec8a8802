/*
 * String helpers for paths: one swaps forward slashes for the platform separator, one replaces
 * characters invalid in file names, and the rest split a path at its last '/' (and last '.'). The
 * splitting helpers look only for '/', so a backslash-separated path is treated as having no
 * directory.
 */
using UnityEngine;
using System.IO;

public class PathUtil
{
    public static string Sanitize(string pathWithSlash)
    {
        return pathWithSlash.Replace('/', Path.DirectorySeparatorChar);
    }

    public static string SanitizeFileName(string fileName)
    {
        char[] illeagals = Path.GetInvalidFileNameChars();
        string sanitized = fileName;
        // Every invalid character becomes '_', e.g. "a:b" turns into "a_b" where ':' counts as
        // invalid.
        for (int i = 0; i < illeagals.Length; i++) sanitized = sanitized.Replace(illeagals[i], '_');

        if (sanitized.Length <= 0) sanitized = "noname";

        return sanitized;
    }

    // path형식의 문자열(파일명 포함)에서 파일명 제외한 디렉토리 경로만 반환
    public static string GetDirectoryPath(string path)
    {
        int separator = path.LastIndexOf('/');
        // With no slash, the whole string comes back rather than an empty directory.
        if (separator < 0) return path;
        return path.Substring(0, separator);
    }

    // 경로 중 마지막 폴더명 반환
    public static string GetParentDirectoryName(string path)
    {
        string parentPath = GetDirectoryPath(path);
        int separator = parentPath.LastIndexOf('/');
        if (separator < 0) return parentPath;
        // Positions found in parentPath are applied to path, which shares its prefix: "a/b/c.txt"
        // gives parentPath "a/b", separator 1, and returns "b".
        return path.Substring(separator + 1, parentPath.Length - separator - 1);
    }

    // path형식의 문자열에서 파일명만 추출
    public static string GetFileName(string path)
    {
        if (!path.HasValue()) return null;

        int separator = path.LastIndexOf('/');
        int extension = path.LastIndexOf('.');
        // A dot before the last slash, or no dot at all, means no extension: "dir.v1/file" returns
        // "file", whereas "a/b.png" returns "b".
        if (separator >= extension) return path.Substring(separator + 1);
        return path.Substring(separator + 1, extension - separator - 1);
    }
}
