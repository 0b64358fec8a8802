/*
 * Renders a mascot share image. It picks the screenshot setup named after the world, shows only
 * that one, and applies the mascot's rotation, scale and mesh from the mascot data provider. It
 * then fills the localized name and message, colors the bar from the chosen shot and saves a
 * 1024×512 capture, with onComplete passed on to the capture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class MascotShare : MonoBehaviour {
	// Member
	//........................
	[SerializeField] private List<CameraScreenshot> shots;
	[SerializeField] private Transform modelTr;
	[SerializeField] private MeshFilter meshFilter;
	[SerializeField] private Text nameText;
	[SerializeField] private Text messageText;
	[SerializeField] private Image barImage;
	
	// Public
	//........................
	public void SaveScreenshot(int world, string mascotId, string savePath, System.Action onComplete) {
		// World 3 looks for a shot object named "w3".
		string shotName = "w" + world;
		var shot = shots.Find(x => x.name == shotName);
		// With no matching shot, the method returns before changing anything, and onComplete is
		// not called.
		if (shot == null) return;
		
		// shot만 보여주기
		for (int i = 0; i < shots.Count; i++) {
			var s = shots[i];
			s.gameObject.SetActive(s == shot);
		}
		
		// set mascot
		DataManager dm = Backpack.Locator.Resolve<DataManager>();
		MascotDataProvider dp = dm.GetProvider<MascotDataProvider>();
		MascotResource res = dp.GetResource(mascotId);
		
		modelTr.localEulerAngles = res.rotation;
		modelTr.localScale = res.scale;
		meshFilter.sharedMesh = res.displayMesh;
		
		// set text
		nameText.text = Locale.Text("mascot." + mascotId);
		// The message uses the same "_share_msg" key that the share text is built from in
		// ShareManager.
		messageText.text = Locale.Text("mascot." + mascotId + "_share_msg");
		barImage.color = shot.color1;
		
		// capture
		shot.SaveScreenshot(1024, 512, savePath, 2, onComplete);
	}
}
