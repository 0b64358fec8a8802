/*
 * Holds the map names for a level's start, middle and end phases, with the middle split into
 * groups; FlattenMaps picks one phase and returns its names as a single list.
 */
using System.Collections.Generic;
using TinyJSON;

namespace Puppy.WorldData
{
    public sealed class MapGroupData
    {
        public List<string> start = new List<string>();
        public List<List<string>> middle = new List<List<string>>();
        public List<string> end = new List<string>();

        public List<string> FlattenMaps(PhaseType phaseType)
        {
            switch (phaseType)
            {
                case PhaseType.START: return FlattenStartPhaseMaps();
                case PhaseType.MIDDLE: return FlattenMiddlePhaseMaps();
                // Any phase other than START and MIDDLE falls through to the end maps.
                default: return FlattenEndPhaseMaps();
            }
        }

        public List<string> FlattenStartPhaseMaps()
        {
            // Returns the stored list itself, so a caller's changes alter this data.
            return start;
        }

        public List<string> FlattenMiddlePhaseMaps()
        {
            // No middle groups yields null rather than an empty list; e.g. middle [[a,b],[c]]
            // flattens to [a,b,c].
            if (middle.Count <= 0)
            {
                return null;
            }

            var linearMaps = new List<string>();

            for (int i = 0; i < middle.Count; i++)
            {
                var list = middle[i];

                for (int j = 0; j < list.Count; j++)
                {
                    linearMaps.Add(list[j]);
                }
            }

            return linearMaps;
        }

        public List<string> FlattenEndPhaseMaps()
        {
            // An empty end list becomes null; a non-empty one is returned as the stored list.
            if (end.Count <= 0)
            {
                return null;
            }

            return end;
        }
    }
}
