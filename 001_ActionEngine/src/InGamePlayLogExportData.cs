/*
 * Export bundle of play logs with the starting view, angle, position and version.
 */
using System.Collections.Generic;

public struct InGamePlayLogExportData
{
    public ViewType startViewType;
    public UnityEngine.Vector3 startAngle;
    public IntCoord startPos;
    public List<InGamePlayLog> logs;
    public string version;
}
