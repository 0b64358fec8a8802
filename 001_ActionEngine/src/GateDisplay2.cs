/*
 * Switches between the open and closed gate models and forwards pointer clicks to one handler set
 * by the owner; with no handler set, clicks do nothing.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

public class GateDisplay2 : MonoBehaviour, IPointerClickHandler 
{
	[SerializeField] GameObject openModel;
	[SerializeField] GameObject closedModel;


	Action onClick_ = null;




	public void SetDoorClosed(bool doorClosed)
	{
		// Exactly one of the two models is active at a time.
		openModel.SetActive(!doorClosed);
		closedModel.SetActive(doorClosed);
	}

	public void SetClickHandler(Action onClick)
	{
		onClick_ = onClick;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (onClick_ != null) {
			onClick_();
		}
	}
}
