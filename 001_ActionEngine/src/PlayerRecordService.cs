using System;

/// <summary>
/// 업적 기록 서비스
/// </summary>
public sealed class PlayerRecordService : PlayerStateServiceBase
{
    const string TYPE_INCREMENTAL = "incremental";
    const string TYPE_MIN = "min";
    const string TYPE_MAX = "max";
    const string TYPE_FIRST = "first";
    const string TYPE_REPLACE = "replace";

    RecordDataProvider provider_;

    protected override void OnInitialize()
    {
        provider_ = DataManager.GetProvider<RecordDataProvider>();
    }

    public PlayerRecordState GetState(string idx)
    {
        return RootState.GetRecord(idx);
    }

    /// <summary>
    /// 기록의 타입이 comulative 관련인 경우에만 호출합니다.
    /// 이 상황은 실제적으로 기록타입을 알면 lambda로 묶을 수 있습니다만
    /// 레코드 데이터를 가져온다는 로직이 들어가므로
    /// 약간의 역참조가 끼어듭니다.
    /// </summary>
    public void Increase(string idx, float increment)
    {
        RunRecordFunc(idx, increment, null);
    }

    /// <summary>
    /// 주의: 기록의 타입이 replace의 경우만 정상작동합니다. 단체 연산시에 한하여
    /// 아니면 RunRecordFunc를 사용하세요. (보상 업적을 위해 만들어진 횡단 함수입니다.)
    /// </summary>
    public void Replace(string idx, float value, string tag)
    {
        RunRecordFunc(idx, value, tag);
    }

    public void RunRecordFunc(string idx, float value, string tag = null)
    {
        var recordData = provider_.GetRecordData(idx);
        // Record ids missing from the data table are ignored without error.
        if (recordData == null)
            return;

        string type = recordData.type;
        // "first" is only recorded while no value is set yet; "replace" overwrites the earlier
        // value on each call.
        if (type == TYPE_INCREMENTAL)
            DoIncremental(idx, value, tag);
        else if (type == TYPE_MIN)
            DoMin(idx, value, tag);
        else if (type == TYPE_MAX)
            DoMax(idx, value, tag);
        else if (type == TYPE_FIRST)
        {
            if (!HasRecord(idx))
                DoReplace(idx, value, tag);
        }
        else if (type == TYPE_REPLACE)
            DoReplace(idx, value, tag);
        else
            throw new Exception("Can't find a record type: " + type);
    }

    public bool HasRecord(string idx)
    {
        return RootState.GetRecord(idx).isSet;
    }

    void DoIncremental(string idx, float value, string tag)
    {
        var recordState = RootState.GetRecord(idx);
        recordState.value += value;
        // Every increment overwrites the tag with the latest one, and a null tag clears it.
        recordState.tag = tag;
        recordState.isSet = true;
        recordState.MarkDirty();
    }

    void DoMin(string idx, float value, string tag)
    {
        var recordState = RootState.GetRecord(idx);
        // The first value always sets the record; after that only a strictly smaller value
        // replaces it, so ties keep the old tag.
        if (recordState.isSet && recordState.value <= value)
            return;

        recordState.value = value;
        recordState.tag = tag;
        recordState.isSet = true;
        recordState.MarkDirty();
    }

    void DoMax(string idx, float value, string tag)
    {
        var recordState = RootState.GetRecord(idx);
        // Mirror of DoMin: only a strictly greater value replaces the stored one.
        if (recordState.isSet && recordState.value >= value)
            return;

        recordState.value = value;
        recordState.tag = tag;
        recordState.isSet = true;
        recordState.MarkDirty();
    }

    void DoReplace(string idx, float value, string tag)
    {
        var recordState = RootState.GetRecord(idx);
        recordState.value = value;
        recordState.tag = tag;
        recordState.isSet = true;
        recordState.MarkDirty();
    }
}
