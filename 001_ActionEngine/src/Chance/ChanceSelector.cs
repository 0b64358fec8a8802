/*
 * Picks a weighted random entry: callers wrap values and weights with Create, and Select divides
 * each weight by the sum and walks the running share until it reaches a uniform random draw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Chance
{
    public sealed class ChanceObject
    {
        public object value;
        public float chance;

        internal ChanceObject(object value, float chance)
        {
            this.value = value;
            this.chance = chance;
        }
    }

    public static class Selector
    {
        public static ChanceObject Create(object value, float chance)
        {
            return new ChanceObject(value, chance);
        }

        public static ChanceObject Select(List<ChanceObject> objs)
        {
            var selected_chance = UnityEngine.Random.value;
            var total_chance_acc = 0f;
            for(int i = 0; i < objs.Count; ++i)
            {
                total_chance_acc += objs[i].chance;
            }

            var chance_acc = 0f;
            for(int i = 0; i < objs.Count; ++i)
            {
                var obj = objs[i];
                var normalized_chance = obj.chance / total_chance_acc;
                chance_acc += normalized_chance;

                // With weights 1 and 3 and a draw of 0.4, the running share is 0.25 and then 1.0,
                // so the second entry is returned.
                if(chance_acc >= selected_chance)
                {
                    return obj;
                }
            }

            // Reached only when no running share met the draw, for example when float rounding
            // leaves the total just under it.
            return objs[0];
        }
    }
}
