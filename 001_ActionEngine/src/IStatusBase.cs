/*
 * Status element contract: activation with a GameScene, plus show and hide with optional tweening.
 */
using UnityEngine;

public interface IStatusBase
{
    bool Activated
    {
        get;
    }

    void Show(bool useTween, float delay = 0.0f);

    void Hide(bool useTween);

    void Activate(GameScene gameContext);
}
