/*
 * Base for hint action states. Initialize stores the scene and hint rule, then calls OnInitialize;
 * subclasses accept a queue's top action in CheckIfProcessable and consume the queue in
 * ProcessQueue.
 */
using System.Collections;
using System.Collections.Generic;

public abstract class HintActionStateBase {
    protected GameScene GameContext { get; private set; }
    protected HintModeRule Context { get; private set; }

    public abstract bool CheckIfProcessable(PathHintAction topAction, Queue<PathHintAction> queue);
    public abstract IEnumerator ProcessQueue(Queue<PathHintAction> queue);

    protected HintActionStateBase() {}
        
    public void Initialize(GameScene gameContext, HintModeRule context) {
        GameContext = gameContext;
        Context = context;

        OnInitialize();
    }

    protected virtual void OnInitialize() { }
}
