/*
 * Provides static character physics helpers. Registered functions are summed to give the vertical
 * force on an actor, and a global enabled flag can turn that sum off. Two separate helpers compute
 * a fan's lift toward a hover height and whether the actor can still be steered there. The state
 * is static, so it lasts across scenes until ResetAll is called.
 */
using System.Collections.Generic;
using UnityEngine;

// 캐릭터에 적용되는 물리 효과를 계산한다
public static class ActorPhysics
{
    public static float GRAVITY
    {
        get
        {
            // Read from GameConfig.Default on each access, so config changes take effect at once.
            return GameConfig.Default.gravity;
        }
    }
    
    public delegate float VerticalForceFunc(ActorMovement actor, float dt);
    
    public static bool enabled = true;

    private static List<VerticalForceFunc> verticalForceFuncs_ = new List<VerticalForceFunc>();

    // 모든 물리규칙 초기화
    public static void ResetAll()
    {
        verticalForceFuncs_.Clear();
        // Also turns physics back on, in case an earlier scene disabled it.
        enabled = true;
    }
    
    // 캐릭터에 수직 방향으로 가해지는 힘 계산
    // 등록된 모든 수직 힘 계산 로직을 순회하면서, 전체 합계를 구한다.
    public static float ComputeVerticalForce(ActorMovement actor, float dt)
    {
        // When disabled, the registered functions are not called at all.
        if (!enabled) {
            return 0;
        }
        
        float force = 0;
        // Sums in registration order. For example, functions returning -9.8 and 4 give -5.8. With
        // none registered, the result is 0.
        for (int i = 0; i < verticalForceFuncs_.Count; ++i) {
            force += verticalForceFuncs_[i](actor, dt);
        }
        
        return force;
    }

    // 수직 방향 힘 계산 로직 추가
    public static void AddVerticalForceFunc(VerticalForceFunc func)
    {
        // Contains uses delegate equality, so the same method on the same target is only added
        // once and never counts twice.
        if (verticalForceFuncs_.Contains(func)) {
            return;
        }
        
        verticalForceFuncs_.Add(func);
    }

    // 수직 방향 힘 계산 로직 삭제
    public static void RemoveVerticalForceFunc(VerticalForceFunc func)
    {
        // Removing a function that was never added does nothing.
        verticalForceFuncs_.Remove(func);
    }

    // 바람 팬이 작동하는 범위 안에서 캐릭터가 조작이 가능한지를 계산한다
    public static bool CalculateIsActorControllableOnFan(ActorMovement actor, float distance, int flyDistance)
    {
        float centerY = flyDistance + GameConfig.Default.fanForceAirHeight;
        float range = GameConfig.Default.fanForceAirMargin;
        float minControllableFallSpeed = GameConfig.Default.fanForceControllableFallSpeed;

        // The window is (centerY - range, centerY + range], open at the bottom and closed at the
        // top. With flyDistance 3, air height 1 and margin 0.5, it is (3.5, 4.5].
        float low = centerY - range;
        float high = centerY + range;

        bool inRange = distance > low && distance <= high;
        bool touchedRoof = actor.IsTouchedRoof;
        bool controllable = actor.VerticalSpeed >= minControllableFallSpeed && inRange;

        // Touching the roof makes the actor controllable even outside the window or while falling
        // faster than the minimum.
        return controllable || touchedRoof;
    }

    // 바람 팬에 의해 캐릭터에 적용되는 힘을 계산한다
    public static float CalculateFanForce(ActorMovement actor, float dt, float distance, int flyDistance)
    {
        float centerY = flyDistance + GameConfig.Default.fanForceAirHeight;
        float delta = centerY - distance;
        float speed = actor.VerticalSpeed;

        // Also stops the division by dt below.
        if (dt <= 0) {
            return 0;
        }

        // When the actor is above the hover height, the fan adds nothing.
        if (delta < 0) {
            return 0;
        }

        float jumpSpeed = GameConfig.Default.fanForceJumpSpeed;
        float deltaSign = Mathf.Sign(delta);
        float deltaAbs = Mathf.Abs(delta);
        // Here delta is never negative, so the sign is 1. The step grows with the square root of
        // the distance but has a floor of 0.15 times jumpSpeed times dt. For example, delta 4,
        // jumpSpeed 2 and dt 0.1 give 2 * 2 * 0.1 = 0.4.
        float speedDelta = deltaSign * Mathf.Max(Mathf.Pow(deltaAbs, 0.5f), 0.15f) * jumpSpeed * dt;
        // Caps the step at the remaining distance so one frame does not overshoot. At delta 0 the
        // step becomes 0, so the result is just -speed.
        if (Mathf.Abs(speedDelta) >= deltaAbs) {
            speedDelta = delta;
        }

        // Returns the change from the current vertical speed to the target speed. Continuing the
        // example, the target is 0.4 / 0.1 = 4, and with a current speed of 1 the result is 3.
        float force = speedDelta / dt - speed;
        return force;
    }
}
