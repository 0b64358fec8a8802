/*
 * Registers the scene's World3DScene and CurvedCamera references in the given service registry
 * under their own types.
 */
using UnityEngine;
using Backpack;

public sealed class WorldMapSceneServiceInjector : ServiceInjectorBase {
	[SerializeField]
	private World3DScene world3DScene = null;
	[SerializeField]
	private CurvedCamera curvedCamera = null;

	public override void InjectServices(ServiceRegistry registry) {
		registry.Add<World3DScene>(world3DScene);
		registry.Add<CurvedCamera>(curvedCamera);
	}
}
