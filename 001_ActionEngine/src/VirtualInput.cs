using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of played-back input: a mouse move, a mouse button press or release, and a cheat
/// (debug console) command, each optional. Built in a chain, e.g.
/// new VirtualInput().MouseMove(p).MouseDown(0).
/// </summary>
public sealed class VirtualInput
{
    /// <summary>
    /// The screen corner (or the center) that a scaled position is measured from.
    /// </summary>
    public enum AnchorType
    {
        LeftBottom,
        LeftTop,
        RightBottom,
        RightTop,
        Center,
    }

    private bool hasMouseMove_;
    private Vector3 mousePosition_;
    private bool needScaleForScreen_;
    private AnchorType anchorType_ = AnchorType.LeftBottom;
    private int mouseDownButton_ = -1;
    private int mouseUpButton_ = -1;
    private string cheat_;

    public bool HasMouseMove
    {
        get { return hasMouseMove_; }
    }

    /// <summary>
    /// -1 when no button is pressed by this input.
    /// </summary>
    public int MouseDownButton
    {
        get { return mouseDownButton_; }
    }

    public int MouseUpButton
    {
        get { return mouseUpButton_; }
    }

    /// <summary>
    /// Null when this input types no command.
    /// </summary>
    public string Cheat
    {
        get { return cheat_; }
    }

    /// <summary>
    /// In pixels, or in screen heights from the anchor when scaled for the screen, so a recording
    /// plays back alike on screens of other sizes.
    /// </summary>
    public VirtualInput MouseMove(Vector3 position)
    {
        hasMouseMove_ = true;
        mousePosition_ = position;
        return this;
    }

    public VirtualInput SetNeedScaleForScreen(bool needScale)
    {
        needScaleForScreen_ = needScale;
        return this;
    }

    public VirtualInput SetAnchorType(AnchorType anchorType)
    {
        anchorType_ = anchorType;
        return this;
    }

    public VirtualInput MouseDown(int button)
    {
        mouseDownButton_ = button;
        return this;
    }

    public VirtualInput MouseUp(int button)
    {
        mouseUpButton_ = button;
        return this;
    }

    public VirtualInput InputCheat(string cheat)
    {
        cheat_ = cheat;
        return this;
    }

    /// <summary>
    /// The mouse position in screen pixels on the current screen.
    /// </summary>
    public Vector3 GetScreenPosition()
    {
        if (!needScaleForScreen_)
        {
            return mousePosition_;
        }

        float w = Screen.width;
        float h = Screen.height;
        float x = mousePosition_.x * h;
        float y = mousePosition_.y * h;

        switch (anchorType_)
        {
            case AnchorType.LeftTop:
                return new Vector3(x, h - y, 0f);
            case AnchorType.RightBottom:
                return new Vector3(w - x, y, 0f);
            case AnchorType.RightTop:
                return new Vector3(w - x, h - y, 0f);
            case AnchorType.Center:
                return new Vector3(w * 0.5f + x, h * 0.5f + y, 0f);
            default:
                return new Vector3(x, y, 0f);
        }
    }

    public Dictionary<string, object> ToDictionary()
    {
        var dic = new Dictionary<string, object>();
        if (hasMouseMove_)
        {
            dic["move"] = new List<object> { mousePosition_.x, mousePosition_.y, mousePosition_.z };
            dic["scale"] = needScaleForScreen_;
            dic["anchor"] = anchorType_.ToString();
        }
        if (mouseDownButton_ >= 0)
        {
            dic["down"] = mouseDownButton_;
        }
        if (mouseUpButton_ >= 0)
        {
            dic["up"] = mouseUpButton_;
        }
        if (cheat_ != null)
        {
            dic["cheat"] = cheat_;
        }
        return dic;
    }

    public static VirtualInput FromDictionary(Dictionary<string, object> dic)
    {
        var input = new VirtualInput();
        object value;

        if (dic.TryGetValue("move", out value) && value is List<object>)
        {
            var xyz = (List<object>)value;
            input.MouseMove(new Vector3(Convert.ToSingle(xyz[0]), Convert.ToSingle(xyz[1]), Convert.ToSingle(xyz[2])));
        }
        if (dic.TryGetValue("scale", out value) && value != null)
        {
            input.SetNeedScaleForScreen(Convert.ToBoolean(value));
        }
        if (dic.TryGetValue("anchor", out value) && value != null)
        {
            input.SetAnchorType((AnchorType)Enum.Parse(typeof(AnchorType), value.ToString()));
        }
        if (dic.TryGetValue("down", out value) && value != null)
        {
            input.MouseDown(Convert.ToInt32(value));
        }
        if (dic.TryGetValue("up", out value) && value != null)
        {
            input.MouseUp(Convert.ToInt32(value));
        }
        if (dic.TryGetValue("cheat", out value) && value != null)
        {
            input.InputCheat(value.ToString());
        }
        return input;
    }
}
