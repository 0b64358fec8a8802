/*
 * Registers the GameConfig assigned in the Unity inspector with the service registry, so later
 * Locator.Resolve<GameConfig>() calls can find it.
 */
using UnityEngine;


public sealed class GameConfigServiceInjector : Backpack.ServiceInjectorBase
{
	[SerializeField]
	GameConfig gameConfig;


	public override void InjectServices(Backpack.ServiceRegistry registry)
	{
		registry.Add<GameConfig>(gameConfig);
	}
}
