/*
 * Plays named sound effects through one SoundPlayer object, made on first use. Each play loads the
 * clip once and caches it. It then reuses the first idle AudioSource or adds a new one, and raises
 * that source's play count. The returned Handle keeps that count, so it can query or stop only the
 * sound it started, not a later sound on the same reused source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects by name (clips from Resources "Sound/&lt;name&gt;") on a pool of audio
/// sources kept on one object that lives across scenes.
/// </summary>
public sealed class SoundPlayer : MonoBehaviour
{
    private const string CLIP_PATH = "Sound/";

    /// <summary>
    /// Asked before each sound; a false answer plays nothing.
    /// </summary>
    public static Func<bool> playPredicate;

    private static SoundPlayer instance_;

    public static SoundPlayer instance
    {
        get
        {
            if (instance_ == null)
            {
                // The object is always made here, never looked up in the scene, and
                // DontDestroyOnLoad keeps the pool and the clip cache through scene loads.
                var go = new GameObject("SoundPlayer");
                DontDestroyOnLoad(go);
                instance_ = go.AddComponent<SoundPlayer>();
            }
            return instance_;
        }
    }

    private readonly List<AudioSource> sources_ = new List<AudioSource>();
    // How many sounds each source has started; a handle only controls its own sound.
    private readonly Dictionary<AudioSource, int> playCounts_ = new Dictionary<AudioSource, int>();
    /// <summary>
    /// A missing clip is stored as null too, so a bad name is looked up in Resources only once.
    /// </summary>
    private readonly Dictionary<string, AudioClip> clips_ = new Dictionary<string, AudioClip>();

    /// <summary>
    /// A volume below 0 keeps the full volume.
    /// </summary>
    public static void Play(string name, float volume = -1f, float pitch = 1f, bool loop = false)
    {
        PlayAndGetSource(name, volume, pitch, loop);
    }

    /// <summary>
    /// Never null: a sound that did not start gives a handle that is not playing.
    /// </summary>
    public static ISoundSource PlayAndGetSource(string name, float volume = -1f, float pitch = 1f, bool loop = false)
    {
        if (playPredicate != null && !playPredicate())
        {
            // A handle with no source never owns one, so IsPlaying is false and Stop does nothing.
            return new Handle(null, 0);
        }
        return instance.PlayClip(name, volume, pitch, loop);
    }

    /// <summary>
    /// Play counts stay as they are, so handles keep owning their sources; they just report not
    /// playing.
    /// </summary>
    public void StopAll()
    {
        for (int i = 0; i < sources_.Count; ++i)
        {
            sources_[i].Stop();
        }
    }

    private ISoundSource PlayClip(string name, float volume, float pitch, bool loop)
    {
        var clip = GetClip(name);
        if (clip == null)
        {
            return new Handle(null, 0);
        }

        var source = GetFreeSource();
        source.clip = clip;
        source.volume = volume < 0f ? 1f : volume;
        source.pitch = pitch;
        source.loop = loop;
        source.Play();

        // GetFreeSource gives either a listed source or one it has just added with a count, so
        // this lookup finds an entry. Example: a source that has played twice holds 2; this sound
        // makes it 3, and the handle holding 2 stops controlling the source.
        int count = playCounts_[source] + 1;
        playCounts_[source] = count;
        return new Handle(source, count);
    }

    private AudioClip GetClip(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        AudioClip clip;
        if (!clips_.TryGetValue(name, out clip))
        {
            clip = Resources.Load<AudioClip>(CLIP_PATH + name);
            clips_[name] = clip;
        }
        return clip;
    }

    /// <summary>
    /// The pool only grows. A source is added when every one is playing, and none is removed.
    /// </summary>
    private AudioSource GetFreeSource()
    {
        for (int i = 0; i < sources_.Count; ++i)
        {
            if (!sources_[i].isPlaying)
            {
                return sources_[i];
            }
        }

        var source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        sources_.Add(source);
        playCounts_[source] = 0;
        return source;
    }

    private void OnDestroy()
    {
        if (instance_ == this)
        {
            // After this the next access makes a new player. Old handles then check the new
            // player's counts, which don't hold their sources, so they no longer own anything.
            instance_ = null;
        }
    }

    private sealed class Handle : ISoundSource
    {
        private readonly AudioSource source_;
        private readonly int playCount_;

        public Handle(AudioSource source, int playCount)
        {
            source_ = source;
            playCount_ = playCount;
        }

        private bool IsOwner
        {
            get
            {
                return source_ != null && instance_ != null
                    && instance_.playCounts_.ContainsKey(source_)
                    && instance_.playCounts_[source_] == playCount_;
            }
        }

        public bool IsPlaying
        {
            get { return IsOwner && source_.isPlaying; }
        }

        public void Stop()
        {
            if (IsOwner)
            {
                source_.Stop();
            }
        }
    }
}
