// Stand-in for the Unity engine (UnityEngine.LayerMask): a bit mask of layers, and the layer name table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int mask_;

        // Unity's built-in layers; the project's own layer names (kept in the editor's tag manager, which is not
        // here) get the next free user layer (8..31) the first time they are named.
        static readonly string[] names_ = new string[32];

        static LayerMask()
        {
            names_[0] = "Default";
            names_[1] = "TransparentFX";
            names_[2] = "Ignore Raycast";
            names_[4] = "Water";
            names_[5] = "UI";
        }

        public int value { get { return mask_; } set { mask_ = value; } }
        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.mask_ = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (names_)
            {
                for (int i = 0; i < 32; i++)
                {
                    if (names_[i] == layerName) return i;
                }
                for (int i = 8; i < 32; i++)
                {
                    if (names_[i] == null)
                    {
                        names_[i] = layerName;
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
