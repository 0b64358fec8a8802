using UnityEngine;
using System.Collections;

public class InputInterfaceController : MonoBehaviour {
	public const int WIDTH_FOR_TEST = 640;
	public const int HEIGHT_FOR_TEST = 360;
	
	public string inputStr;
	
	public static int no;
	
	// Member
	//........................
	private bool oldPlayState_;
	private int defaultWidth_;
	private int defaultHeight_;
	
	void Update () {
#if UNITY_EDITOR
		// 항상 켜짐
#else
		if (GameConfig.Default.showCheatButton == false) return;
#endif
		
		if (InputInterface.isPlayingInput && !VirtualInputUICamera.instance.gameObject.activeSelf) {
			VirtualInputUICamera.instance.gameObject.SetActive(true);
		} else if (!InputInterface.isPlayingInput && VirtualInputUICamera.instance.gameObject.activeSelf) {
			VirtualInputUICamera.instance.gameObject.SetActive(false);
		}
		
		bool play = InputInterface.isPlayingInput || InputInterface.isRecordingInput;
		if (oldPlayState_ != play) {
			// Watermark 처리
			if (!play && GameConfig.Default.showWatermark) {
				Watermark.Show();
			} else {
				Watermark.Hide();
			}
			
			// 테스트중일 때는 Resolution 변경
			if (defaultWidth_ == 0) {
				defaultWidth_ = Screen.currentResolution.width;
				defaultHeight_ = Screen.currentResolution.height;
			}
			if (play) {
				Screen.SetResolution(WIDTH_FOR_TEST, HEIGHT_FOR_TEST, true);
				
			} else {
				Screen.SetResolution(defaultWidth_, defaultHeight_, true);
			}
		}
		oldPlayState_ = play;
		
		_UpdateForPoint();
		
		if (Input.touchCount == 4) {
			if (InputInterface.isPlayingInput) {
				_CancelPlaying();
				
			} else if (InputInterface.isRecordingInput) {
				_StopAndSaveRecording();
				
			} else {
				Co.Run(_OpenInputWithDelay(1f));
			}
		}
	}
	
	private IEnumerator _OpenInputWithDelay(float delay = 1f) {
		yield return Co.WaitForUnscaledSeconds(delay);
		DebugWindow.Instance.OpenInput();
	}
	
	private void _CancelPlaying() {
		InputInterface.StopPlayInput();
		Toast.instance.Enqueue("테스트 진행 취소", "테스트 진행이 취소 되었습니다.");
	}
	
	private void _StopAndSaveRecording() {
		CommonDebugFunctions._EndWriteTest(
			() => Toast.instance.Enqueue("테스트 진행 저장 성공", "테스트 진행이 저장 되었습니다."),
			() => Toast.instance.Enqueue("테스트 진행 저장 실패", "테스트 진행이 저장이 실패 했습니다.")
		);
	}
	
	//== 입력 점
	private void _UpdateForPoint() {
		if (!InputInterface.isPlayingInput) return;
		
		for (int i = 0; i < 3; i++) {
			if (InputInterface.GetMouseButtonDown(i)) {
				Vector3 worldPos = VirtualInputUICamera.instance.GetComponent<Camera>().ScreenToWorldPoint(InputInterface.mousePosition);
				worldPos.z = 0f;
				ObjectPoolParticleUtility.PlayParticleSystem("PointEffect", worldPos);
			}
		}
		
		for (int i = 0; i < InputInterface.virtualTouchCount; i++) {
			if (InputInterface.virtualTouches[i].phase == TouchPhase.Began) {
				Vector3 worldPos = VirtualInputUICamera.instance.GetComponent<Camera>().ScreenToWorldPoint(InputInterface.virtualTouches[i].position);
				worldPos.z = 0f;
				ObjectPoolParticleUtility.PlayParticleSystem("PointEffect", worldPos);
			}
		}
	}
}
