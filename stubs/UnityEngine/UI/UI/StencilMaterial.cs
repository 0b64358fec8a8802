// Stand-in for the Unity engine UI (UnityEngine.UI.StencilMaterial): shared stencil copies of materials, counted by use; plain data, nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.UI
{
    /// <summary>
    /// Hands out a copy of a material with the stencil properties set. The same base material with the
    /// same settings shares one copy; each Add is matched by a Remove, and the copy is destroyed when
    /// the last user removes it.
    /// </summary>
    public static class StencilMaterial
    {
        sealed class Entry
        {
            public Material baseMat;
            public Material customMat;
            public int count;
            public int stencilId;
            public StencilOp operation;
            public CompareFunction compareFunction;
            public ColorWriteMask colorMask;
            public int readMask;
            public int writeMask;
        }

        static readonly List<Entry> entries_ = new List<Entry>();

        public static Material Add(Material baseMat, int stencilID, StencilOp operation, CompareFunction compareFunction, ColorWriteMask colorWriteMask, int readMask, int writeMask)
        {
            if (baseMat == null)
            {
                return null;
            }
            if (stencilID <= 0 && colorWriteMask == ColorWriteMask.All)
            {
                return baseMat;
            }
            foreach (var e in entries_)
            {
                if (e.baseMat == baseMat && e.stencilId == stencilID && e.operation == operation
                    && e.compareFunction == compareFunction && e.readMask == readMask && e.writeMask == writeMask
                    && e.colorMask == colorWriteMask && e.customMat != null)
                {
                    e.count++;
                    return e.customMat;
                }
            }

            var m = new Material(baseMat);
            m.name = "Stencil Id:" + stencilID + ", Op:" + operation + ", Comp:" + compareFunction + ", WriteMask:" + writeMask
                + ", ReadMask:" + readMask + ", ColorMask:" + colorWriteMask + " (" + baseMat.name + ")";
            m.SetInt("_Stencil", stencilID);
            m.SetInt("_StencilOp", (int)operation);
            m.SetInt("_StencilComp", (int)compareFunction);
            m.SetInt("_StencilReadMask", readMask);
            m.SetInt("_StencilWriteMask", writeMask);
            m.SetInt("_ColorMask", (int)colorWriteMask);

            entries_.Add(new Entry
            {
                baseMat = baseMat,
                customMat = m,
                count = 1,
                stencilId = stencilID,
                operation = operation,
                compareFunction = compareFunction,
                colorMask = colorWriteMask,
                readMask = readMask,
                writeMask = writeMask,
            });
            return m;
        }

        /// <summary>Releases one use of a material returned by Add.</summary>
        public static void Remove(Material customMat)
        {
            if (customMat == null)
            {
                return;
            }
            for (int i = 0; i < entries_.Count; i++)
            {
                var e = entries_[i];
                if (e.customMat != customMat)
                {
                    continue;
                }
                if (--e.count == 0)
                {
                    Object.DestroyImmediate(e.customMat);
                    entries_.RemoveAt(i);
                }
                return;
            }
        }
    }
}
