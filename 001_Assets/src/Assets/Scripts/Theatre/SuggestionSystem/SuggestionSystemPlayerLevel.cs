/*
 * Groups one level's badges and non-rewardable events in two lists, which the constructor creates
 * empty rather than null.
 */
using System.Collections.Generic;

public class PlayerLevel
{
    public List<SuggestionSystemBadge> badges;
    public List<SuggestionSystemNonRewardableEvent> events;
    public PlayerLevel()
    {
        badges = new List<SuggestionSystemBadge>();
        events = new List<SuggestionSystemNonRewardableEvent>();
    }
}
