/*
 * Holds one named property value in a serializable form. The constructor checks the runtime type
 * of the value, stores it in the matching typed field and records a type tag, and GetValue returns
 * it boxed again by that tag. Equals compares name, tag and value, and compares int arrays element
 * by element through ArrayExtensions.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializableValue
{
    // valType pool
    // - bool
    // - int
    // - float
    // - string
    // - Vector3
    // - intArray
    // - Color

    public string name;
    /// <summary>
    /// Tells which one of the value fields below holds the value; the others keep their defaults.
    /// </summary>
    public string valType;

    public string strVal;
    public int intVal;
    public float floatVal;
    public bool boolVal;
    public Vector3 vec3Val;
    public int[] intArrayVal;
    public Color colorVal;

    public SerializableValue(string name, object o)
    {
        this.name = name;

        if (o is string)
        {
            this.valType = "string";
            this.strVal = (string)o;
        }
        else if (o is int)
        {
            this.valType = "int";
            this.intVal = (int)o;
        }
        else if (o is float)
        {
            this.valType = "float";
            this.floatVal = (float)o;
        }
        else if (o is bool)
        {
            this.valType = "bool";
            this.boolVal = (bool)o;
        }
        else if (o is Vector3)
        {
            this.valType = "Vector3";
            this.vec3Val = (Vector3)o;
        }
        else if (o is int[])
        {
            this.valType = "intArray";
            var array = (int[])o;

            // The array is copied, so later changes to the caller's array do not reach this value.
            this.intArrayVal = new int[array.Length];
            Array.Copy(array, this.intArrayVal, array.Length);
        }
        else if (o is Color)
        {
            this.valType = "Color";
            this.colorVal = (Color)o;
        }
        else
        {
            // Any other type, including null, is logged and then throws NotImplementedException.
            Debug.Log(name + ", " + o);
            throw new NotImplementedException();
        }
    }

    public object GetValue()
    {
        if (this.valType == "string")
        {
            return this.strVal;
        }
        if (this.valType == "int")
        {
            return this.intVal;
        }
        if (this.valType == "float")
        {
            return this.floatVal;
        }
        if (this.valType == "bool")
        {
            return this.boolVal;
        }
        if (this.valType == "Vector3")
        {
            return this.vec3Val;
        }
        if (this.valType == "intArray")
        {
            return this.intArrayVal;
        }
        if (this.valType == "Color")
        {
            return this.colorVal;
        }

        // An unknown tag yields null.
        return null;
    }

    public override bool Equals(object obj)
    {
        SerializableValue other = obj as SerializableValue;
        if (other == null)
            return false;

        // other and this is not NULL always.
        // because equals method call on instance.

        if (other.name != this.name)
            return false;

        if (other.valType != this.valType)
            return false;

        // Both values come from GetValue, so ints, floats and the other value types are compared
        // as boxed values through Equals.
        if (!CompareValue(this.GetValue(), other.GetValue()))
            return false;

        return true;
    }

    private bool CompareValue(object a, object b)
    {
        // Arrays are compared by content, since Equals on two arrays compares only references.
        if (this.valType == "intArray")
        {
            var arrayA = (int[])a;
            var arrayB = (int[])b;
            return ArrayExtensions.CompareIntArray(arrayA, arrayB);
        }

        if (!a.Equals(b))
            return false;

        return true;
    }
}
