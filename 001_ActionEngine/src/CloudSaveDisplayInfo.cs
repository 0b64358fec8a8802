/*
 * Holds a cloud save's UTC date, cleared level and jewel count.
 */
using System;
using UnityEngine;
using TinyJSON;

public struct CloudSaveDisplayInfo
{
    public DateTime date_utc;
    public int clearedLevel;
    public int jewel;
}
