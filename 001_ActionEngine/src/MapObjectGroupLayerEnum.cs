/*
 * Declares a MapObject callback delegate and ten group layers, each a distinct single bit, so
 * layers can be OR-ed into masks.
 */
using System;
using UnityEngine;

public delegate void MapObjectHandler(MapObject obj);

[Serializable]
public enum MapObjectGroupLayerEnum
{
    Layer_1		= (1 << 0),
    Layer_2		= (1 << 1),
    Layer_3		= (1 << 2),
    Layer_4		= (1 << 3),
    Layer_5		= (1 << 4),
    Layer_6		= (1 << 5),
    Layer_7		= (1 << 6),
    Layer_8		= (1 << 7),
    Layer_9		= (1 << 8),
    Layer_10	= (1 << 9),
}
