/*
 * Decoration that keeps the y-only snapping and adds the IMapNonAlignable marker.
 */
using UnityEngine;

public class DecoFlatObject2 : DecoFlatObject, IMapNonAlignable
{

}
