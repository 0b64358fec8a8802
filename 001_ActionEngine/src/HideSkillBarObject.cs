/// <summary>
/// Publishes itself as instance during init. Hides the CharacterControlDisplay while its map is
/// active and calls Show(true) on it when the map is deactivated.
/// </summary>
public class HideSkillBarObject : FunctionalObject {

    public static HideSkillBarObject instance { get; private set; }

    protected override void OnInit() {
        base.OnInit();
        HideSkillBarObject.instance = this;
    }

    protected override void OnMapActivated() {
        base.OnMapActivated();
        CharacterControlDisplay.Instance.Hide(false);
    }

    protected override void OnMapDeactivated() {
        base.OnMapDeactivated();
        CharacterControlDisplay.Instance.Show(true);
    }

    protected override void OnAfterInit() {
        base.OnAfterInit();
    }

}
