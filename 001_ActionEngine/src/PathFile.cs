/*
 * Holds the solved path data for one level: a list of per-case PathData, a list of hint actions
 * and one PathInfo for the big-cookie-only path. It reads and writes them to a binary stream.
 * Serialize and Deserialize must use the same field order: data count, then each PathData, then
 * hint actions, then the PathInfo.
 */
using System.Collections.Generic;
using System.IO;

public sealed class PathFile : IByteSerializable
{
    private readonly List<PathData> datas_ = new List<PathData>();

    private readonly List<PathHintAction> hintActions_ = new List<PathHintAction>();

    public List<PathHintAction> HintActions => hintActions_;

    private PathInfo bigCookieOnlyPathInfo_;

    public PathInfo BigCookieOnlyPathInfo => bigCookieOnlyPathInfo_;

    internal void AddHintAction(PathHintAction hintAction) =>
        hintActions_.Add(hintAction);

    public void AddPathData(PathData data) =>
        datas_.Add(data);

    public void SetBigCookieOnlyPathInfo(PathInfo pathInfo) =>
        bigCookieOnlyPathInfo_ = pathInfo;

    public PathData SelectData(int index)
    {
        // An index that IsValidIndex rejects, such as -1 or one past the end, gives null instead
        // of an exception.
        if (datas_.IsValidIndex(index) == false) return null;
        return datas_[index];
    }

    public int GetDataCount() =>
        datas_.Count;

    public void Serialize(BinaryWriter w)
    {
        w.Write(datas_.Count);
        for (int i = 0; i < datas_.Count; ++i)
        {
            var data = datas_[i];
            data.Serialize(w);
        }

        // Hint actions are written as variable-length ints, so each enum value goes out as its
        // integer value and is cast back on read.
        w.WriteVariableInt(hintActions_.Count);
        foreach (var hintAction in hintActions_)
        {
            w.WriteVariableInt((int) hintAction);
        }

        bigCookieOnlyPathInfo_.Serialize(w);
    }

    /// <summary>
    /// Entries are appended to the existing lists rather than replacing them, so deserializing into
    /// an instance that already holds data mixes old and new entries.
    /// </summary>
    public void Deserialize(BinaryReader r)
    {
        var numDatas = r.ReadInt32();
        for (int i = 0; i < numDatas; ++i)
        {
            var data = new PathData();
            data.Deserialize(r);
            datas_.Add(data);
        }

        var numHintActions = r.ReadVariableInt();
        for (int i = 0; i < numHintActions; ++i)
        {
            var hintAction = (PathHintAction) r.ReadVariableInt();
            hintActions_.Add(hintAction);
        }

        bigCookieOnlyPathInfo_ = new PathInfo();
        bigCookieOnlyPathInfo_.Deserialize(r);
    }
}
