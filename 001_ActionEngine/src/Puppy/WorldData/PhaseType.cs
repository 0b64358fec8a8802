/*
 * Names the three phases a stage can be in: start, middle, end.
 */
namespace Puppy.WorldData
{
    public enum PhaseType
    {
        START, MIDDLE, END
    }
}
