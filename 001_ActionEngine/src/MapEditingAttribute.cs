/*
 * Empty marker attribute; each shown field carrying it is also saved by Editing_Save.
 */
using System;

public sealed class MapEditingAttribute : Attribute
{
}
