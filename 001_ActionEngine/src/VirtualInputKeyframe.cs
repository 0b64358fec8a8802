/// <summary>
/// A virtual input and the frame it happens on, counted from the start of playback or recording.
/// </summary>
public sealed class VirtualInputKeyframe
{
    public int frame;
    public VirtualInput input;

    public static VirtualInputKeyframe Create(int frame, VirtualInput input)
    {
        return new VirtualInputKeyframe { frame = frame, input = input };
    }
}
