/*
 * Serializable UnityEvent types carrying an ActionObject, grouped as create, play and complete
 * hooks.
 */
using System;

using UnityEngine;
using DG.Tweening;


[System.Serializable]
public class ActionObjectEvent : UnityEngine.Events.UnityEvent<ActionObject> {}

[System.Serializable]
public class ActionObjectEvents {
  public ActionObjectEvent onCreate;
  public ActionObjectEvent onPlay;
  public ActionObjectEvent onComplete;
}
