/// <summary>
/// Exposes whether a sound is playing and a way to stop it.
/// </summary>
public interface ISoundSource {
    bool IsPlaying { get; }
    void Stop();
}
