/*
 * Tracks where the camera scroll sits among the worlds. In Initialize and each LateUpdate, it
 * reads the CameraScroller position, and when that position has changed it recomputes the current
 * world, the progress through it and the distance left, then raises OnWorldScroll. The current
 * world is the last one whose scroll position (world z plus worldScrollOffset) is at or before the
 * camera. Progress runs toward the next world's start, or toward the camera's maximum position for
 * the last world. Centering helpers turn a world position into a scroll position with
 * CENTER_OFFSET added, either jumping there or tweening through the camera scroller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using ActionEngine;

using Backpack;

using Puppy.WorldData;

public sealed class WorldScroller : MonoBehaviour {
  //========================================================================
  //-----------------------------------------------------------------------
  public int CurrentWorldIndex { get; private set; }
  public float NormalizedPos { get; private set; }
  public float LeftDistanceUntilNext { get; private set; }

  public event Action OnWorldScroll;

  [SerializeField]
  CameraScroller camScroller = null;

  //========================================================================
  const float CENTER_OFFSET = -15;

  /// <summary>
  /// The caller's list, with index = world - 1; Initialize must set it before ComputeProperties
  /// reads it.
  /// </summary>
  List<WorldObject2> worldObjs_;

  /// <summary>
  /// Seconds per unit of scroll distance when _ScrollCenterTo picks the duration itself.
  /// </summary>
  public float timePerDistance = 0.04f;
  public float worldScrollOffset = -30;

  //-----------------------------------------------------------------------
  public void Initialize(List<WorldObject2> worldObjs) {
    worldObjs_ = worldObjs;
    ComputeProperties();
  }

  float oldScrollPos_ = -1.0f;

  //-----------------------------------------------------------------------
  void LateUpdate() {
    ComputeProperties();
  }

  //-----------------------------------------------------------------------
  public void ComputeProperties() {
    float curPos = camScroller.Position;
    // An unchanged position skips both the recompute and OnWorldScroll, so listeners fire only
    // after movement.
    if (curPos == oldScrollPos_) {
      return;
    }
    oldScrollPos_ = curPos;

    // For example, worlds at z 0, 100 and 200 with offset -30 scroll at -30, 70 and 170, so
    // position 120 selects world 2. A position before world 1 still reports world 1.
    CurrentWorldIndex = 1;
    for (int i = 1; i <= worldObjs_.Count; i++) {
      var nextPos = GetWorldScrollPosition(i);
      if (nextPos > curPos) {
        break;
      }
      CurrentWorldIndex = i;
    }

    var worldBasePos = GetWorldScrollPosition(CurrentWorldIndex);
    var worldNextPos = camScroller.MaxPosition;
    int worldCnt = worldObjs_.Count;
    if (CurrentWorldIndex < worldCnt) {
      worldNextPos = GetWorldScrollPosition(CurrentWorldIndex + 1);
    }

    LeftDistanceUntilNext = Mathf.Max(worldNextPos - curPos, 0);
    // Continuing the example, base 70, next 170 and position 120 give 0.5; Clamp01 makes positions
    // before world 1 read 0.
    NormalizedPos = Mathf.Clamp01((curPos - worldBasePos) / (worldNextPos - worldBasePos));

    if (OnWorldScroll != null) {
      OnWorldScroll();
    }
  }

  //-----------------------------------------------------------------------
  public float GetWorldScrollPosition(int worldIdx) {
    // The world index is 1-based.
    return worldObjs_[worldIdx - 1].Position + worldScrollOffset;
  }

  //-----------------------------------------------------------------------
  public float GetCurrentScrollPosition() {
    return camScroller.Position;
  }

  //-----------------------------------------------------------------------
  // given world position convert to special scroll position
  //  to center.
  public float ToCenterScrollPosition(Vector3 worldPosition) {
    return camScroller.ToScrollPosition(worldPosition) + CENTER_OFFSET;
  }

  //-----------------------------------------------------------------------
  // given world position to center
  public void CenterTo(Vector3 worldPosition) {
    camScroller.Position = ToCenterScrollPosition(worldPosition);
  }

  //-----------------------------------------------------------------------
  public Coroutine ScrollCenterTo(Vector3 worldPosition,
                                  float duration = 0.0f,
                                  EasingFunc easing = null) {
    // The tween runs as an animation owned by the camera scroller, and the returned coroutine lets
    // callers wait for it.
    return camScroller.StartAnimation(_ScrollCenterTo(worldPosition, duration, easing));
  }

  //-----------------------------------------------------------------------
  IEnumerator _ScrollCenterTo(Vector3 worldPosition,
                              float duration,
                              EasingFunc easing = null) {
    float scrollPos = ToCenterScrollPosition(worldPosition);

    float finalDuration = duration;
    // A duration of 0 or less means automatic: distance times timePerDistance, clamped to 0.4–0.9
    // s. With the default 0.04, a distance of 15 gives 0.6 s and a distance of 5 gives 0.4 s.
    bool autoDuration = finalDuration <= 0;
    if (autoDuration) {
      float distance = Mathf.Abs(scrollPos - camScroller.Position);
      duration = Mathf.Clamp(distance * timePerDistance, 0.4f, 0.9f);
    }

    // The tween reads and writes camScroller.Position directly, and the coroutine ends when the
    // tween completes.
    yield return AE.Play(AE.Tween(
        () => {
          return camScroller.Position;
        },
        x => {
          camScroller.Position = x;
        },
        scrollPos,
        duration)
          .SetEasing(easing)).WaitForCompletion();
  }
}
