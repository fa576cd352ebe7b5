/// <summary>
/// Holds a badge's name, title, description and script path as public fields set once by the
/// constructor; its string form is just the badge name.
/// </summary>
public class SuggestionSystemBadge
//Badge class used by suggestion system
{
    public string badgeName;
    public string title;
    public string description;
    public string scriptPath;

    public SuggestionSystemBadge(string newName, string badgeTitle, string badgeDescription, string badgeScript)
    {
        badgeName = newName;
        title = badgeTitle;
        description = badgeDescription;
        scriptPath = badgeScript;
    }

    public override string ToString()
    {
        return string.Format(badgeName);
    }
}
