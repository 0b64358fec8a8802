/*
 * Turns two touch buttons into a horizontal direction. Touch events set press flags, and
 * GetControlDirection combines them for the input system this component registers with in Start.
 */
using UnityEngine;

public class MoveController : MonoBehaviour, IInputDevice
{
	[SerializeField]
	Character character;

	public EvledorButton leftButton;
	public EvledorButton rightButton;

	bool pressLeft_;
	bool pressRight_;

	void Start()
	{
		leftButton.OnTouchDown.AddListener(() => pressLeft_ = true);
		leftButton.OnTouchUp.AddListener(() => pressLeft_ = false);
		// Sliding off a button counts as a release, the same as lifting.
		leftButton.OnTouchExit.AddListener(() => pressLeft_ = false);

		rightButton.OnTouchDown.AddListener(() => pressRight_ = true);
		rightButton.OnTouchUp.AddListener(() => pressRight_ = false);
		rightButton.OnTouchExit.AddListener(() => pressRight_ = false);

		InputSystem.Instance.AddInputDevice(this);
	}

	public int GetControlDirection()
	{
		// Example: both pressed gives -1 + 1 = 0, and only left gives -1.
		int result = 0;

		if (pressLeft_) {
			result -= 1;
		}

		if (pressRight_) {
			result += 1;
		}

		return result;
	}
}
