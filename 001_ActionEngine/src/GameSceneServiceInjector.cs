using UnityEngine;
using Backpack;

public sealed class GameSceneServiceInjector : ServiceInjectorBase
{
    [SerializeField]
    private GameScene gameScene;

    public override void InjectServices(ServiceRegistry registry)
    {
        // gameScene is its serialized reference, the rest are found in the scene; if it is unassigned, the
        // registry gets whatever Add does with null.
        registry.Add(gameScene);
        registry.Add(GameObject.FindObjectOfType<RuntimeMapSystem>());
        registry.Add(GameObject.FindObjectOfType<Character>());
        registry.Add(GameObject.FindObjectOfType<DragToRotationController>());
        registry.Add(GameObject.FindObjectOfType<SkillControls>());
        registry.Add(GameObject.FindObjectOfType<HintStatus>());
    }
}
