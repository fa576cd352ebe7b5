/// <summary>
/// A serializable pair of an item type and an amount, which defaults to zero.
/// </summary>
[System.Serializable]
public class LogItemElement
{
    public itemTypeEnum item;
    public int amount = 0;

    public LogItemElement() { }
    public LogItemElement(itemTypeEnum item, int amount)
    {
        this.item = item;
        this.amount = amount;
    }
}
