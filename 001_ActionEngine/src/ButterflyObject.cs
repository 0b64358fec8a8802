/*
 * Wraps a serialized Butterfly. Init publishes the instance as Default, map activation sets it to
 * the gold resource type and shows it, and the public methods pass state and visibility straight
 * to it.
 */
using UnityEngine;

public class ButterflyObject : FunctionalObject {

	public static ButterflyObject Default { get; private set; }

	[SerializeField]
	private Butterfly butterfly;

	protected override void OnInit() {
		base.OnInit();
		Default = this;
	}

	protected override void OnMapActivated() {
		base.OnMapActivated();
		butterfly.SetResourceType( Butterfly.ResourceType.GOLD );
		butterfly.Show();
	}

	public void SetState(Butterfly.State state) {
		butterfly.state = state;
	}

	public void Show() {
		butterfly.Show();
	}

	public void Hide() {
		butterfly.Hide();
	}

}
