/// <summary>
/// Publishes itself as instance during init and, after init, hides the StatusGroup and deactivates
/// it.
/// </summary>
public class HideActionDisplayObject : FunctionalObject {

	public static HideActionDisplayObject instance { get; private set; }

	protected override void OnInit() {
		base.OnInit();
		HideActionDisplayObject.instance = this;
	}

	protected override void OnAfterInit() {
		base.OnAfterInit();
		StatusGroup.Instance.Hide(false);
		StatusGroup.Instance.SetActive(false);
	}

}
