/*
 * Keeps a fixed grid of VillageInventoryItem slots for the Player on the same object, plus a
 * selected item stored on that Player that is held outside the grid. Adding fills partial stacks
 * of the same type before taking the first empty slot. Items are removed by slot, by reference or
 * by type, and the selection is dropped into a slot with swap or merge rules. Most changes raise
 * eventInventory; RemoveItemFromInventory(int) and UpdateInventoryPosWithSelectedItem do not.
 * FindResourceInInventory records the slot that RemoveItemTypeFromInventory(int) later overwrites,
 * so it must be called first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public delegate void updatedInventoryDelegate();
public class VillageInventory : MonoBehaviour
{

    private int itemsPerRow = 5;
    private int itemsPerColoum = 8;
    private int elementsInInventory;
    public VillageInventoryItem[] _itemAtPos;
    private float itemsPerRowAndHeight;

    private Player _owner;
    private Player _playerInteracting;


    public bool showInventory { get; set; }
    public event updatedInventoryDelegate eventInventory;

    private int craftingResourcePos;
    private VillageInventoryItem _selectedItem;
    #region Unitycallbacks


    void Awake()
    {
        _playerInteracting = this.GetComponent<Player>();
        // 8 × 5 gives 40 slots; the array is allocated only here, so no add or remove works before
        // Awake.
        elementsInInventory = itemsPerColoum * itemsPerRow;
        _itemAtPos = new VillageInventoryItem[elementsInInventory];
    }
    #endregion

    #region sets

    public VillageInventoryItem RemoveItemFromInventory(int pos)
    {
        // Clears the slot and hands back whatever was there, possibly null.
        VillageInventoryItem item = _itemAtPos[pos];
        _itemAtPos[pos] = null;

        return item;
    }

    public int FindResourceInInventory(itemTypeEnum ite, int requiredRes)
    {
        for (int i = 0; i < _itemAtPos.Length; i++)
        {
            if (_itemAtPos[i] != null)
            {
                // Only a single slot that alone holds enough counts, so two stacks of 3 do not
                // satisfy a request for 5. When nothing qualifies, 0 is returned and
                // craftingResourcePos keeps its previous value.
                if (_itemAtPos[i].ITenum == ite && _itemAtPos[i].stackSize >= requiredRes)
                {
                    craftingResourcePos = i;
                    return _itemAtPos[i].stackSize;
                }
            }
        }
        return 0;
    }

    public bool CheckResourceTypeInInventory(itemTypeEnum ite, int requiredRes)
    {
        // Unlike FindResourceInInventory, this totals every stack of the type plus the selected
        // item: slots of 3 and 4 with 2 selected give 9, enough for 8.
        int retVal = 0; 
        for (int i = 0; i < _itemAtPos.Length; i++)
        {
            if (_itemAtPos[i] != null)
            {
                if (_itemAtPos[i].ITenum == ite)
                {
                    retVal += itemAtPos[i].stackSize;
                }
            }
        }
        if (selectedItem != null)
        {
            if (selectedItem.ITenum == ite)
            {
                retVal += selectedItem.stackSize;
            }
        }
        return (retVal >= requiredRes);
    }

    public void RemoveItemTypeFromInventory(itemTypeEnum ite, int requiredRes)
    {
        int amountToConsume = requiredRes;


        for (int i = 0; i < itemAtPos.Length; i++)
        {
            if (itemAtPos[i] != null)
            {
                if (itemAtPos[i].ITenum == ite && amountToConsume > 0)
                {
                    // Takes only what is still owed: owing 5 from a stack of 3 takes 3 and empties
                    // the slot, leaving 2 owed; owing 2 from a stack of 4 then leaves the stack at
                    // 2.
                    int originalVal = amountToConsume;
                    amountToConsume -= itemAtPos[i].stackSize;
                    amountToConsume = Mathf.Max(0, amountToConsume);

                    originalVal -= amountToConsume;
                    itemAtPos[i].stackSize -= originalVal;

                    if (itemAtPos[i].stackSize <= 0)
                    {
                        itemAtPos[i] = null;
                    }
                }
            }
        }

        // Whatever the grid could not cover is taken from the selected item with the same
        // arithmetic; any shortfall beyond that is dropped and the event still fires.
        if (amountToConsume > 0 && selectedItem != null)
        {
            if (selectedItem.ITenum == ite)
            {
                int originalVal = amountToConsume;
                amountToConsume -= selectedItem.stackSize;
                amountToConsume = Mathf.Max(0, amountToConsume);

                originalVal -= amountToConsume;
                selectedItem.stackSize -= originalVal;

                if (selectedItem.stackSize <= 0)
                {
                    selectedItem = null;
                }
            }
        }

        if (this.eventInventory != null)
        {
            this.eventInventory();
        }
    }

    public void RemoveItemTypeFromInventory( int newValue)
    {
        // Overwrites rather than subtracts from the recorded stack; the slot is emptied only when
        // the new value is exactly 0.
        _itemAtPos[craftingResourcePos].stackSize = newValue;

        if (_itemAtPos[craftingResourcePos].stackSize == 0)
        {
            _itemAtPos[craftingResourcePos] = null;
        }
        if (this.eventInventory != null)
        {
            this.eventInventory();
        }
    }

    public void AddItemToInventory(VillageItem invIt)
    {
        // The position is a partial stack of the same type or the first empty slot; -1 means the
        // grid is full and only a log line is written.
        int freePos = FindFreePosInInventory(invIt);
        if (freePos >= 0)
        {
            if (invIt.stackable == false)
            {
                _itemAtPos[freePos] = new VillageInventoryItem(invIt);
            }
            else if (invIt.stackable == true)
            {
                if (_itemAtPos[freePos] != null)
                {
                    // The amount comes from HarvestResource. With 8 in a slot of max 10 and 5
                    // harvested, excess is 3: the slot is set to 10, invIt.stackSize to 3, and the
                    // method calls itself, which now skips the full slot.
                    int excess = Mathf.Max(invIt.HarvestResource() + _itemAtPos[freePos].stackSize - _itemAtPos[freePos].maxStackSize, 0);
                    if (excess > 0)
                    {
                        _itemAtPos[freePos].stackSize = _itemAtPos[freePos].maxStackSize;
                        invIt.stackSize = excess;
                        this.AddItemToInventory(invIt);
                    }
                    else
                    {
                        _itemAtPos[freePos].stackSize += invIt.HarvestResource();
                    }
                }
                else
                {
                    _itemAtPos[freePos] = new VillageInventoryItem(invIt);
                }
            }

            // Raised once per call, so an overflow that recurses raises it more than once.
            if (this.eventInventory != null)
            {
                this.eventInventory();
            }
        }
        else
        {
            Debug.Log("No room in inventory");
        }
    }

    public void AddItemToInventory(VillageItem invIt, int amount)
    {
        AddItemToInventory(invIt, amount, invIt.stackable);
    }

    public void AddItemToInventory(VillageItem invIt, int amount, bool checkForStackable)
    {
        // With checkForStackable false, partial stacks are skipped and the item starts a new stack
        // in an empty slot.
        int freePos = FindFreePosInInventory(invIt, checkForStackable);
        if (freePos >= 0)
        {
            if (invIt.stackable == false)
            {
                _itemAtPos[freePos] = new VillageInventoryItem(invIt, amount);
            }
            else if (invIt.stackable == true)
            {
                if (_itemAtPos[freePos] != null)
                {
                    // Same overflow rule using the explicit amount: 8 of max 10 plus 5 fills the
                    // slot and re-adds 3.
                    int excess = Mathf.Max(amount + _itemAtPos[freePos].stackSize - _itemAtPos[freePos].maxStackSize, 0);
                    if (excess > 0)
                    {
                        _itemAtPos[freePos].stackSize = _itemAtPos[freePos].maxStackSize;
                        invIt.stackSize = excess;
                        this.AddItemToInventory(invIt, excess);
                    }
                    else
                    {
                        _itemAtPos[freePos].stackSize += amount;
                    }
                }
                else
                {
                    _itemAtPos[freePos] = new VillageInventoryItem(invIt, amount);
                }
            }

            if (this.eventInventory != null)
            {
                this.eventInventory();
            }
        }
        else
        {
            Debug.Log("No room in inventory");
        }
    }

    #endregion
    #region gets

    private int FindFreePosInInventory(VillageItem invItem)
    {
        return FindFreePosInInventory(invItem, true);
    }

    private int FindFreePosInInventory(VillageItem invItem, bool shouldCheckForStack)
    {
        // Partial stacks are searched first so existing stacks fill before new slots are used.
        if (invItem.stackable && shouldCheckForStack)
        {
            for (int i = 0; i < elementsInInventory; i++)
            {
                if (_itemAtPos[i] != null)
                {
                    if (_itemAtPos[i].stackable && _itemAtPos[i].ITenum == invItem.itemType && _itemAtPos[i].stackSize < _itemAtPos[i].maxStackSize)
                        return i;
                }
            }
        }

        for (int i = 0; i < elementsInInventory; i++)
        {
            if (_itemAtPos[i] == null)
                return i;
        }
        return -1;
    }

    public void UpdateInventoryPosWithSelectedItem(int pos)
    {
        // If the slot is occupied, an item must be selected, since the comparison below reads it.
        if (_itemAtPos[pos] == null)
        {
            _itemAtPos[pos] = this.selectedItem;
            this.selectedItem = null;
        }
        else
        {
            // Different types, or any non-stackable item of the same type, are swapped, and the
            // former slot content becomes the selection.
            if (_itemAtPos[pos].ITenum != this.selectedItem.ITenum
                || (_itemAtPos[pos].ITenum == this.selectedItem.ITenum
                && (!_itemAtPos[pos].stackable || !this.selectedItem.stackable)))
            {
                VillageInventoryItem tmpvItem = _itemAtPos[pos];
                _itemAtPos[pos] = this.selectedItem;
                this.selectedItem = tmpvItem;
            }
            else if (_itemAtPos[pos].ITenum == this.selectedItem.ITenum 
                && _itemAtPos[pos].stackable && this.selectedItem.stackable)
            {
                // A stackable item of the same type merges: 7 of max 10 in the slot plus 5
                // selected gives 10 in the slot and 2 still selected.
                int excess = Mathf.Max(this.selectedItem.stackSize + _itemAtPos[pos].stackSize - _itemAtPos[pos].maxStackSize, 0);
                if (excess > 0)
                {
                    _itemAtPos[pos].stackSize = _itemAtPos[pos].maxStackSize;
                    this.selectedItem.stackSize = excess;
                }
                else
                {
                    _itemAtPos[pos].stackSize += this.selectedItem.stackSize;
                    this.selectedItem = null;
                }
            }
        }
    }
    #endregion

    public itemTypeEnum GetRandomItemFromInventory()
    {
        List<VillageInventoryItem> heldItems = new List<VillageInventoryItem>();

        for (int i = 0; i < elementsInInventory; i++)
        {
            if (itemAtPos[i] != null)
            {
                heldItems.Add(itemAtPos[i]);
            }
        }

        itemTypeEnum retVal = itemTypeEnum.None;


        if (heldItems.Count > 0)
        {
            // The integer Random.Range excludes its upper bound, so every occupied slot is equally
            // likely whatever its stack size; one unit is removed.
            int rand = UnityEngine.Random.Range(0, heldItems.Count);
            retVal = heldItems[rand].ITenum;
            this.RemoveItemFromInventory(heldItems[rand], 1);
        }

        return retVal;
    }
    protected void RemoveItemFromInventory(VillageInventoryItem item, int amount)
    {
        for (int i = 0; i < elementsInInventory; i++)
        {
            // Matches by reference, so only the exact object passed in is reduced.
            if (item == this.itemAtPos[i])
            {
                itemAtPos[i].stackSize -= amount;
                if (itemAtPos[i].stackSize <= 0)
                {
                    itemAtPos[i] = null;
                }
            }
        }

        if (this.eventInventory != null)
        {
            this.eventInventory();
        }
    }
    public void RemoveItemFromInventory(itemTypeEnum item, int amount)
    {
        for (int i = 0; i < elementsInInventory; i++)
        {
            if (itemAtPos[i] != null)
            {
                if (itemAtPos[i].ITenum == item && amount > 0)
                {
                    // Removing 5 from stacks of 3 and 4 empties the first and leaves 2 in the
                    // second. The selected item is not touched, and a shortfall is ignored.
                    int removed = Mathf.Min(amount, itemAtPos[i].stackSize);
                    itemAtPos[i].stackSize -= removed;
                    amount -= removed;
                    if (itemAtPos[i].stackSize <= 0)
                    {
                        itemAtPos[i] = null;
                    }
                }
            }
        }
        
        if (this.eventInventory != null)
        {
            this.eventInventory();
        }
    }

    public void SplitInventoryItem(VillageInventoryItem item)
    {
        // Does nothing for a null item, a stack of 1 or less, or when no empty slot exists.
        if (item == null || elementsInInventory <= 1 || item.stackSize <= 1 || FindFreePosInInventory(item.fatherObj, false) < 0)
            return;

        // A stack of 5 becomes 4 and a new stack of 1 goes into the first empty slot through the
        // non-stacking add path.
        item.stackSize -= 1;
        this.AddItemToInventory(item.fatherObj, 1, false);
    }

    public List<LogItemElement> GetAmountOfItemsInInventory()
    {
        List<LogItemElement> retVal = new List<LogItemElement>();
        // Entries cover the integers 0 to names minus two; stacks whose type has no entry, and the
        // selected item, are not counted.
        int count = Enum.GetNames(typeof(itemTypeEnum)).Length - 1;
        for (int i = 0; i < count; i++)
        {
            retVal.Add(new LogItemElement((itemTypeEnum)i,0));
        }

        for (int i = 0; i < elementsInInventory; i++)
        {
            if (itemAtPos[i] != null)
            {
                VillageInventoryItem item = itemAtPos[i];
                LogItemElement element = retVal.Find(delegate(LogItemElement j) { return j.item == item.ITenum; });
                if (element != null)
                {
                    element.amount += item.stackSize;
                }
            }
        }

        return retVal;
    }

    #region getset
    public VillageInventoryItem selectedItem
    {
        get
        {
            // The selection lives on the interacting Player and is shared with any other code that
            // reads Player.selectedItem.
            return playerInteracting.selectedItem;
        }
        set
        {
            playerInteracting.selectedItem = value;
        }
    }

    public VillageInventoryItem[] itemAtPos
    {
        get { return _itemAtPos; }
        set { _itemAtPos = value; }
    }

    public Player playerInteracting
    {
        get { return _playerInteracting; }
        set { _playerInteracting = value; }
    }

    public Player owner
    {
        get { return _owner; }
        set { _owner = value; }
    }
    #endregion
}
