using UnityEngine;

/// <summary>
/// MoneyBarController의 부자연스러운 Count Tweening 이슈해결을 위해 만들어진 wrapping interface...
/// </summary>
public interface IMoneyBarController
{
    /// <summary>
    /// Shifts the shown count by delta without changing the real value.
    /// </summary>
    void FakeUpdateCount(int delta, bool useTween);

    GameObject GetMoneyIcon();
}
