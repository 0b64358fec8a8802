/// <summary>
/// Read-only view of the current and total cookie scores.
/// </summary>
public interface ICookieScoreManager
{
    int CurrentScore
    {
        get;
    }

    int TotalScore
    {
        get;
    }
}
