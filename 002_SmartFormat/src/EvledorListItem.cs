/*
 * Base for list item views. The adapter links each new item to itself, and the list stores the
 * item's index before filling it.
 */
using UnityEngine;

public class EvledorListItem : MonoBehaviour 
{
	[HideInInspector]
	public int __index;
	public int Index { get { return __index; } }

	public EvledorListAdapterBase Adapter { get; private set; }

	public void Initialize(EvledorListAdapterBase adapter)
	{
		this.Adapter = adapter;

		OnInitialize ();
	}

	protected virtual void OnInitialize()
	{

	}
}
