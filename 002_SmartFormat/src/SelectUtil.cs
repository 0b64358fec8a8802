/*
 * Returns the first non-zero argument, or 0 when every argument is zero or none is given.
 */
using UnityEngine;

public class SelectUtil
{
    public static float SelectByOrder(params float[] numbers)
    {
        for (int i = 0; i < numbers.Length; i++)
        {
            float number = numbers[i];
            if (number != 0) return number;
        }
        return 0;
    }
}
