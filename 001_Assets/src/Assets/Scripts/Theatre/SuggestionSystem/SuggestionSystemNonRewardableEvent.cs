/// <summary>
/// Holds one script path; the empty constructor leaves it null.
/// </summary>
public class SuggestionSystemNonRewardableEvent
{
    public string scriptPath;

    public SuggestionSystemNonRewardableEvent()
    {
    }
}
