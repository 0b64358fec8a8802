/*
 * Once RegisterHandler subscribes it to Unity's log, the first logged exception disables every
 * camera not named with "Exception", shows the screen with message and stack trace, and logs an
 * app error event.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class ExceptionScreen : MonoBehaviour {

	#region Fields

	[SerializeField]
	private GameObject screenObject;
	[SerializeField]
	private Text stacktraceText;
	[SerializeField]
	private Text noticeText;

	#endregion

	public void RegisterHandler() {
		Application.logMessageReceived += HandleExceptions;
	}

	private void HandleExceptions(string condition, string stackTrace, LogType type) {
		if (type != LogType.Exception) {
			return;
		}

		// A visible screen means an earlier exception is already shown, so later ones are ignored.
		if (screenObject.activeSelf) {
			return;
		}

		// Kept in its own try so a camera failure still lets the screen show.
		try {
			foreach (Camera c in Camera.allCameras) {
				if (c == null) {
					continue;
				}

				if (c.name.Contains("Exception")) {
					continue;
				}
				c.gameObject.SetActive(false);
			}
		} catch (System.Exception) {}

		try {
			stacktraceText.text = condition + "\n" + stackTrace;
			screenObject.SetActive(true);
			noticeText.text = Locale.Text("exception_screen.notice");
			LogMediator.LogEvent("app", "error", stackTrace, condition);
		} catch (System.Exception) {}
	}
}
