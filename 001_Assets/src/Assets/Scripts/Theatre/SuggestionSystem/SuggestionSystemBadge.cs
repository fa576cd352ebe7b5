public class SuggestionSystemBadge
//Badge class used by suggestion system
{
    public string badgeName;
    public string description;
    public string imgPath;
    public string scriptPath;

    public SuggestionSystemBadge(string newName, string badgeDescription, string badgeImgPath, string badgeScript)
    {
        badgeName = newName;
        description = badgeDescription;
        imgPath = badgeImgPath;
        scriptPath = badgeScript;
    }

    public override string ToString()
    {
        return string.Format(badgeName);
    }
}
