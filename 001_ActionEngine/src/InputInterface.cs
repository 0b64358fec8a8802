/*
 * Sits between game code and Unity's Input for mouse handling. Recording samples real presses,
 * releases and drags on each Update into frame-stamped keyframes, which can be saved to and loaded
 * from JSON. Playback applies sorted keyframes to a virtual button, position and touch state, and
 * the getters return that state instead of Input. Update drives both modes and advances each
 * counter before that frame's work. The two modes are separate flags and may run together, and
 * recording always samples the real Input.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Records the player's mouse input and typed cheat commands frame by frame, and plays such a
/// recording back as virtual input (automated tests). While playing, the mouse, touches and
/// keys seen through this class come from the recording only; otherwise from Input.
/// Update must run once per frame.
/// </summary>
public static class InputInterface
{
    private const int MOUSE_BUTTON_COUNT = 3;

    private static bool isRecordingInput_;
    private static bool isPlayingInput_;
    /// <summary>
    /// Kept across frames until it is cleared, replaced by a later keyframe, or reset when playback
    /// starts or stops; PlayFrame never empties it on its own.
    /// </summary>
    private static string cheatString_ = string.Empty;

    /// <summary>
    /// Inputs sampled on the first Update after StartRecordInput get frame 1, while RecordInput
    /// called before that Update stamps frame 0.
    /// </summary>
    private static int recordFrame_;
    private static readonly List<VirtualInputKeyframe> recordedInputs_ = new List<VirtualInputKeyframe>();
    private static Vector3 lastRecordedMousePosition_;

    private static int playFrame_;
    private static int playIndex_;
    private static List<VirtualInputKeyframe> playingInputs_ = new List<VirtualInputKeyframe>();
    private static bool playLoop_;
    private static Action onPlayComplete_;

    // virtual state while playing
    private static Vector3 virtualMousePosition_;
    /// <summary>
    /// Held state persists across frames and loop restarts until a keyframe releases it; the down
    /// and up flags below last only one frame.
    /// </summary>
    private static readonly bool[] virtualButtons_ = new bool[MOUSE_BUTTON_COUNT];
    private static readonly bool[] virtualButtonsDown_ = new bool[MOUSE_BUTTON_COUNT];
    private static readonly bool[] virtualButtonsUp_ = new bool[MOUSE_BUTTON_COUNT];
    private static Vector3 lastVirtualMousePosition_;
    private static VirtualTouch[] virtualTouches_ = new VirtualTouch[0];

    public static bool isRecordingInput
    {
        get { return isRecordingInput_; }
    }

    public static bool isPlayingInput
    {
        get { return isPlayingInput_; }
    }

    /// <summary>
    /// The cheat command played back this frame, or empty; the debug console runs it and clears it.
    /// </summary>
    public static string cheatString
    {
        get { return cheatString_; }
    }

    public static Vector3 mousePosition
    {
        // While playing, this starts at the real cursor position taken in StartPlayInput and
        // changes only when a keyframe carries a move.
        get { return isPlayingInput_ ? virtualMousePosition_ : Input.mousePosition; }
    }

    /// <summary>
    /// Touches made by the played-back mouse buttons (finger id = button); none when not playing.
    /// </summary>
    public static int virtualTouchCount
    {
        get { return virtualTouches_.Length; }
    }

    public static VirtualTouch[] virtualTouches
    {
        get { return virtualTouches_; }
    }

    public static void Init()
    {
        isRecordingInput_ = false;
        isPlayingInput_ = false;
        cheatString_ = string.Empty;
        recordedInputs_.Clear();
        playingInputs_ = new List<VirtualInputKeyframe>();
        onPlayComplete_ = null;
        ResetVirtualState();
    }

    public static bool GetMouseButton(int button)
    {
        if (!isPlayingInput_)
        {
            return Input.GetMouseButton(button);
        }
        // IsButton runs first, so an index outside 0 to 2 gives false rather than reading past the
        // arrays.
        return IsButton(button) && virtualButtons_[button];
    }

    public static bool GetMouseButtonDown(int button)
    {
        if (!isPlayingInput_)
        {
            return Input.GetMouseButtonDown(button);
        }
        return IsButton(button) && virtualButtonsDown_[button];
    }

    public static bool GetMouseButtonUp(int button)
    {
        if (!isPlayingInput_)
        {
            return Input.GetMouseButtonUp(button);
        }
        return IsButton(button) && virtualButtonsUp_[button];
    }

    public static void Update()
    {
        // With both modes on, RecordMouse still reads the real Input, so played-back input is
        // never recorded.
        if (isRecordingInput_)
        {
            ++recordFrame_;
            RecordMouse();
        }

        if (isPlayingInput_)
        {
            // Incremented before PlayFrame, so the first Update plays frame 1 and, through the <=
            // test, any frame-0 keyframes too.
            ++playFrame_;
            PlayFrame();
        }
    }

    // ---- recording ----

    public static void StartRecordInput()
    {
        recordedInputs_.Clear();
        recordFrame_ = 0;
        // A button already held at start records no move until the cursor actually moves.
        lastRecordedMousePosition_ = Input.mousePosition;
        isRecordingInput_ = true;
    }

    public static void StopRecordInput()
    {
        isRecordingInput_ = false;
    }

    /// <summary>
    /// Adds an input at the current frame of the recording.
    /// </summary>
    public static void RecordInput(VirtualInput input)
    {
        if (!isRecordingInput_)
        {
            return;
        }
        recordedInputs_.Add(VirtualInputKeyframe.Create(recordFrame_, input));
    }

    /// <summary>
    /// The recording as JSON text: [{ "frame": 20, "input": { ... } }, ...].
    /// </summary>
    public static string SaveRecordInputsByString()
    {
        var list = new List<object>();
        for (int i = 0; i < recordedInputs_.Count; ++i)
        {
            var keyframe = recordedInputs_[i];
            list.Add(new Dictionary<string, object>
            {
                { "frame", keyframe.frame },
                { "input", keyframe.input.ToDictionary() },
            });
        }
        return Json.Serialize(list);
    }

    public static List<VirtualInputKeyframe> LoadRecordInputsFromString(string text)
    {
        var inputs = new List<VirtualInputKeyframe>();
        // Text that is not a JSON array gives an empty list, and entries that are not objects are
        // skipped.
        var list = Json.Deserialize(text) as List<object>;
        if (list == null)
        {
            return inputs;
        }

        for (int i = 0; i < list.Count; ++i)
        {
            var dic = list[i] as Dictionary<string, object>;
            if (dic == null)
            {
                continue;
            }
            // An entry lacking "frame" or "input" throws KeyNotFoundException; Convert.ToInt32
            // takes whatever numeric type the parser produced.
            var inputDic = dic["input"] as Dictionary<string, object>;
            inputs.Add(VirtualInputKeyframe.Create(Convert.ToInt32(dic["frame"]), VirtualInput.FromDictionary(inputDic)));
        }
        return inputs;
    }

    private static void RecordMouse()
    {
        var position = Input.mousePosition;
        bool held = false;

        for (int button = 0; button < MOUSE_BUTTON_COUNT; ++button)
        {
            // Down is checked before up, so a press and a release in one frame record MouseDown
            // then MouseUp at the same frame.
            if (Input.GetMouseButtonDown(button))
            {
                RecordInput(CreateMouseInput(position).MouseDown(button));
                lastRecordedMousePosition_ = position;
            }
            if (Input.GetMouseButtonUp(button))
            {
                RecordInput(CreateMouseInput(position).MouseUp(button));
                lastRecordedMousePosition_ = position;
            }
            held |= Input.GetMouseButton(button);
        }

        // Moves count only while a button is held (drags).
        if (held && position != lastRecordedMousePosition_)
        {
            // A press or release this frame has already updated lastRecordedMousePosition_, so no
            // duplicate move follows. Example: a press at (100, 200) on frame 5 records MouseDown,
            // a drag to (110, 200) on frame 6 records a move, and a release on frame 7 records
            // MouseUp.
            RecordInput(CreateMouseInput(position));
            lastRecordedMousePosition_ = position;
        }
    }

    /// <summary>
    /// Positions are kept in screen heights from the bottom left, to fit other screen sizes.
    /// </summary>
    private static VirtualInput CreateMouseInput(Vector3 position)
    {
        // Example: on a 1920x1080 screen, (960, 540) is stored as (0.889, 0.5); both axes are
        // divided by the height, so x can exceed 1. With no usable height the raw pixels are kept,
        // without scaling or an anchor.
        float h = Screen.height;
        if (h <= 0f)
        {
            return new VirtualInput().MouseMove(position);
        }
        return new VirtualInput()
            .MouseMove(new Vector3(position.x / h, position.y / h, 0f))
            .SetNeedScaleForScreen(true)
            .SetAnchorType(VirtualInput.AnchorType.LeftBottom);
    }

    // ---- playback ----

    /// <summary>
    /// Plays the inputs from frame 0 (no inputs: plays nothing, but real input stays shut out).
    /// onComplete runs once after the last input; with loop the inputs then start over instead.
    /// Playback goes on until StopPlayInput.
    /// </summary>
    public static void StartPlayInput(List<VirtualInputKeyframe> inputs = null, bool loop = false, Action onComplete = null)
    {
        // The list is a copy, so the caller's list stays unsorted and unaffected; List.Sort is not
        // stable, so keyframes that share a frame have no guaranteed order.
        playingInputs_ = inputs != null ? new List<VirtualInputKeyframe>(inputs) : new List<VirtualInputKeyframe>();
        playingInputs_.Sort((a, b) => a.frame.CompareTo(b.frame));
        playLoop_ = loop;
        onPlayComplete_ = onComplete;
        playFrame_ = 0;
        playIndex_ = 0;
        cheatString_ = string.Empty;
        ResetVirtualState();
        virtualMousePosition_ = Input.mousePosition;
        lastVirtualMousePosition_ = virtualMousePosition_;
        isPlayingInput_ = true;
    }

    public static void StopPlayInput()
    {
        isPlayingInput_ = false;
        onPlayComplete_ = null;
        cheatString_ = string.Empty;
        ResetVirtualState();
    }

    public static void ClearCheatString()
    {
        cheatString_ = string.Empty;
    }

    private static void PlayFrame()
    {
        for (int button = 0; button < MOUSE_BUTTON_COUNT; ++button)
        {
            virtualButtonsDown_[button] = false;
            virtualButtonsUp_[button] = false;
        }
        lastVirtualMousePosition_ = virtualMousePosition_;

        // Applies every keyframe already reached, not only those equal to playFrame_, so all
        // keyframes due up to this frame take effect in list order.
        while (playIndex_ < playingInputs_.Count && playingInputs_[playIndex_].frame <= playFrame_)
        {
            Apply(playingInputs_[playIndex_].input);
            ++playIndex_;
        }

        // Built after all of this frame's keyframes, so the touches show the frame's final state.
        UpdateVirtualTouches();

        if (playIndex_ < playingInputs_.Count)
        {
            return;
        }

        if (playLoop_)
        {
            // The next Update raises playFrame_ to 1, so keyframes at frames 0 and 1 replay
            // together; buttons and position carry over into the new pass.
            playFrame_ = 0;
            playIndex_ = 0;
            return;
        }

        if (onPlayComplete_ != null)
        {
            // Cleared before invoking, so the callback runs once and may start a new playback with
            // its own callback. Playback stays on afterwards with nothing to apply, and an empty
            // list completes on the first Update.
            var onComplete = onPlayComplete_;
            onPlayComplete_ = null;
            onComplete();
        }
    }

    private static void Apply(VirtualInput input)
    {
        // A keyframe may carry a move, a press, a release and a cheat, applied in that order;
        // pressing and releasing one button in one keyframe leaves it released with both of its
        // flags set.
        if (input.HasMouseMove)
        {
            virtualMousePosition_ = input.GetScreenPosition();
        }
        if (IsButton(input.MouseDownButton))
        {
            virtualButtons_[input.MouseDownButton] = true;
            virtualButtonsDown_[input.MouseDownButton] = true;
        }
        if (IsButton(input.MouseUpButton))
        {
            virtualButtons_[input.MouseUpButton] = false;
            virtualButtonsUp_[input.MouseUpButton] = true;
        }
        // A null cheat keeps the current one.
        if (input.Cheat != null)
        {
            cheatString_ = input.Cheat;
        }
    }

    private static void UpdateVirtualTouches()
    {
        var touches = new List<VirtualTouch>();
        for (int button = 0; button < MOUSE_BUTTON_COUNT; ++button)
        {
            TouchPhase phase;
            // Began wins over Ended when both happened this frame. Example: button 0 held while a
            // keyframe moves the cursor gives one touch with fingerId 0 and phase Moved.
            if (virtualButtonsDown_[button])
            {
                phase = TouchPhase.Began;
            }
            else if (virtualButtonsUp_[button])
            {
                phase = TouchPhase.Ended;
            }
            else if (virtualButtons_[button])
            {
                phase = virtualMousePosition_ != lastVirtualMousePosition_ ? TouchPhase.Moved : TouchPhase.Stationary;
            }
            else
            {
                continue;
            }

            touches.Add(new VirtualTouch
            {
                fingerId = button,
                phase = phase,
                position = new Vector2(virtualMousePosition_.x, virtualMousePosition_.y),
            });
        }
        virtualTouches_ = touches.ToArray();
    }

    private static void ResetVirtualState()
    {
        for (int button = 0; button < MOUSE_BUTTON_COUNT; ++button)
        {
            virtualButtons_[button] = false;
            virtualButtonsDown_[button] = false;
            virtualButtonsUp_[button] = false;
        }
        virtualTouches_ = new VirtualTouch[0];
    }

    private static bool IsButton(int button)
    {
        return button >= 0 && button < MOUSE_BUTTON_COUNT;
    }
}
