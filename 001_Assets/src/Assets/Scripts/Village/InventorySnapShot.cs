/*
 * A serializable record of one player's item amounts along with a situation label and a window
 * type.
 */
using System.Collections.Generic;

[System.Serializable]
public class InventorySnapShot
{
    public string player = string.Empty;
    public List<LogItemElement> items;
    public string windowType = "InventoryItems";
    public int playerAnsweringId = -1;
    public string situationType = string.Empty;

    public InventorySnapShot() { }
    public InventorySnapShot(string player, List<LogItemElement> items, string situationType)
    {
        this.player = player;
        // Copies the list, so later changes to the caller's list leave the snapshot alone, though
        // the elements are shared.
        this.items = new List<LogItemElement>(items);
        this.situationType = situationType;
    }
}
