/*
 * Switches the scene lighting between a flat side-lit look and a 3D look while the player rotates
 * the view, driven by IRotationControlEvent callbacks registered with GameScene. Each light's
 * intensity and the global contrast are tweened through their own ActionInstance, which is killed
 * before every new tween so only one tween runs per target.
 */
using ActionEngine;
using UnityEngine;

public class GameLightController : MonoBehaviour
, IRotationControlEvent
{
  private const float QUATER_CONTRAST = 0f;
  private const float SIDE_CONTRAST = 81.73917f;

  [SerializeField]
  private Transform rotationLightsTr;
  public Light shadowLight;
  public Light upLight;
  public Light rightLight;
  public Light sideLight;

  private readonly ActionInstance shadowLightAction_ = new ActionInstance();
  private readonly ActionInstance upLightAction_ = new ActionInstance();
  private readonly ActionInstance rightLightAction_ = new ActionInstance();
  private readonly ActionInstance sideLightAction_ = new ActionInstance();
  private readonly ActionInstance contrastAction_ = new ActionInstance();

  void Start()
  {
    Set3DLightsActive(false);
    SetSideLightActive(true);
    // Starts in the side-lit state.
    SetContrastTo(SIDE_CONTRAST);

    GameScene.instance.Listen<IRotationControlEvent>(this);
  }

  void LateUpdate()
  {
    // Runs after the frame's other updates and keeps only the yaw of the rotating lights, zeroing
    // pitch and roll.
    var euler = rotationLightsTr.eulerAngles;
    euler.x = 0f;
    euler.z = 0f;
    rotationLightsTr.eulerAngles = euler;
  }

  private void Set3DLightsActive(bool active, bool tween = true)
  {
    shadowLightAction_.Kill();
    upLightAction_.Kill();
    rightLightAction_.Kill();

    // With tween false the duration is 0, so the change is immediate.
    AE.Play(shadowLight.AEIntensity(active ? 1f : 0f, tween ? 0.05f : 0f), shadowLightAction_);
    AE.Play(upLight.AEIntensity(active ? 0.7f : 0f, tween ? 0.3f : 0f), upLightAction_);
    AE.Play(rightLight.AEIntensity(active ? 1f : 0f, tween ? 0.3f : 0f), rightLightAction_);
  }

  private void SetSideLightActive(bool active, bool tween = true)
  {
    sideLightAction_.Kill();

    AE.Play(sideLight.AEIntensity(active ? 1f : 0f, tween ? 0.3f : 0f), sideLightAction_);
  }

  private void SetContrastTo(float contrast)
  {
    contrastAction_.Kill();

    // Tweens ContrastController.instance.contrast over 0.3 s; that controller rebuilds its curve
    // as the value changes.
    AE.Play(AE.Tween(() => ContrastController.instance.contrast, (x) => ContrastController.instance.contrast = x, contrast, 0.3f), contrastAction_);
  }

  public void OnRotationControlBegin(Vector3 angle)
  {
    // Begin and restart switch to 3D at once, and contrast 0 gives ContrastController an identity
    // curve; finishing fades back over the tween durations.
    Set3DLightsActive(true, false);
    SetSideLightActive(false, false);
    SetContrastTo(QUATER_CONTRAST);
  }
  public void OnRotationControlUpdate(Vector3 angle, MapObject obstacle)
  {
  }
  public void OnRotationControlFinishStarted(Vector3 angle)
  {
  }
  public void OnRotationControlObstacleFound(Vector3 angle, MapObject obstacle)
  {
  }
  public void OnRotationControlFinished(Vector3 angle)
  {
    Set3DLightsActive(false, true);
    SetSideLightActive(true, true);
    SetContrastTo(SIDE_CONTRAST);
  }
  public void OnRotationControlRestarted()
  {
    Set3DLightsActive(true, false);
    SetSideLightActive(false, false);
    SetContrastTo(QUATER_CONTRAST);
  }
}
