/*
 * Action object that adds no behavior; OnInit only calls the base.
 */
using UnityEngine;

public class EnemyFlatObject : ActionFlatObject
{
    protected override void OnInit()
    {
        base.OnInit();
    }
}
