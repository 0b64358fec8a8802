/*
 * Sends a Facebook mobile app invite using the app link and preview image URIs taken from the
 * resolved GameConfig.
 */
using System;
using Facebook.Unity;


public static class FBHelper
{
	public static void AppInvite()
	{
		GameConfig config = Backpack.Locator.Resolve<GameConfig>();
		FB.Mobile.AppInvite(new Uri(config.facebookAppLink), new Uri(config.facebookAppPreviewImage));
	}
}
