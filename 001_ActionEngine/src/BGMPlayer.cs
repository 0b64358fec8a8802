using System;
using UnityEngine;

/// <summary>
/// Plays one background music track at a time (clips from Resources "BGM/&lt;name&gt;") on an
/// object that lives across scenes. While playPredicate answers false the track keeps its place
/// but is muted, so turning music back on in the settings resumes it.
/// </summary>
public sealed class BGMPlayer : MonoBehaviour
{
    private const string CLIP_PATH = "BGM/";

    public static Func<bool> playPredicate;

    private static BGMPlayer instance_;

    public static BGMPlayer instance
    {
        get
        {
            if (instance_ == null)
            {
                var go = new GameObject("BGMPlayer");
                DontDestroyOnLoad(go);
                instance_ = go.AddComponent<BGMPlayer>();
            }
            return instance_;
        }
    }

    private AudioSource source_;
    private string playingName_;
    private string lastName_;
    private float lastVolume_ = -1f;
    private bool lastLoop_ = true;

    /// <summary>
    /// The name of the track playing now, or null when stopped.
    /// </summary>
    public string PlayingBGMName
    {
        get { return playingName_; }
    }

    /// <summary>
    /// Starts the track from the beginning, replacing the current one. A volume below 0 keeps the
    /// full volume.
    /// </summary>
    public void Play(string name, float volume = -1f, bool loop = true)
    {
        lastName_ = name;
        lastVolume_ = volume;
        lastLoop_ = loop;

        var clip = Resources.Load<AudioClip>(CLIP_PATH + name);
        if (clip == null)
        {
            Stop();
            return;
        }

        var source = GetSource();
        source.Stop();
        source.clip = clip;
        source.volume = volume < 0f ? 1f : volume;
        source.loop = loop;
        source.mute = !IsAllowed();
        source.Play();
        playingName_ = name;
    }

    /// <summary>
    /// Plays the last track again after a Stop; does nothing while it still plays.
    /// </summary>
    public void Play()
    {
        if (lastName_ == null || playingName_ != null)
        {
            return;
        }
        Play(lastName_, lastVolume_, lastLoop_);
    }

    public void Stop()
    {
        if (source_ != null)
        {
            source_.Stop();
        }
        playingName_ = null;
    }

    private void Update()
    {
        if (source_ == null)
        {
            return;
        }

        source_.mute = !IsAllowed();

        // A track that does not loop is over once its source stops.
        if (playingName_ != null && !source_.loop && !source_.isPlaying)
        {
            playingName_ = null;
        }
    }

    private static bool IsAllowed()
    {
        return playPredicate == null || playPredicate();
    }

    private AudioSource GetSource()
    {
        if (source_ == null)
        {
            source_ = gameObject.AddComponent<AudioSource>();
            source_.playOnAwake = false;
        }
        return source_;
    }

    private void OnDestroy()
    {
        if (instance_ == this)
        {
            instance_ = null;
        }
    }
}
