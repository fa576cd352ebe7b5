/*
 * Shows a GUI strip of crafted-object counts to one player while that player stays near this
 * object, and keeps those counts in a dictionary keyed by crafted object. Assigning
 * playerInteracting opens the display, Update closes it once the player moves out of range, and
 * OnGUI draws one slot per dictionary entry while it is open. Assigning craftableObjects also
 * gives every listed object not yet in the dictionary a count of zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class CraftedObjDropoff : MonoBehaviour
{
    public GUIStyle labelStyle;
    public Rect dropOffGroupGUIPos;
    private Player _playerInteracting;
    private bool _interactingDropoff;
    /// <summary>
    /// Count per crafted object; new keys come only from the craftableObjects setter or from
    /// replacing the whole dictionary.
    /// </summary>
    private Dictionary<CraftedObject , int> _craftedObjectsInDropOff = new Dictionary<CraftedObject , int>();
    /// <summary>
    /// The order of this list decides which object's count is drawn in which slot.
    /// </summary>
    private List<CraftedObject> _craftableObjects = new List<CraftedObject>();

    /// <summary>
    /// Slot layout in pixels: each slot is 50 wide with a 25 high label above it, and slots are 5
    /// apart.
    /// </summary>
    private int objBtnWidth = 50;
    private int objBtnHeight = 50;
    private int objLabelHeight = 25;
    private int objLabelWidth = 30;
    private int objWidthOffset = 5;
    public int maxDistanceToDropoff;

    void Update()
    {
        if (_interactingDropoff)
        {
            // Compares the squared distance, so maxDistanceToDropoff is a squared range: a value
            // of 25 closes the display beyond 5 units.
            if ((this._playerInteracting.transform.position - this.transform.position).sqrMagnitude > maxDistanceToDropoff)
            {
                _interactingDropoff = false;
            }
        }
    }
    void OnGUI()
    {
        if (_interactingDropoff)
        {
            GUI.BeginGroup(dropOffGroupGUIPos);
            for (int i = 0; i < _craftedObjectsInDropOff.Count; i++)
            {
                // Each index takes its object from craftableObjects, not from the dictionary's own
                // order.
                DrawDropoffObjects(i);
            }
            GUI.EndGroup();
        }
    }

    private void DrawDropoffObjects(int i)
    {
        // Slot i starts (50 + 5) * i pixels from the group's left edge, so slot 2 starts at x =
        // 110.
        GUI.BeginGroup(new Rect((objBtnWidth + objWidthOffset) * i, 0, objBtnWidth, objBtnHeight + objLabelHeight));
        // Centres the label (50 - 30) / 2 = 10 pixels in, and turns the count into text by joining
        // it to an empty string.
        GUI.Label(new Rect((objBtnWidth - objLabelWidth) / 2, 0, objLabelWidth, objLabelHeight),
            string.Empty + craftedObjectsInDropOff[craftableObjects[i]], labelStyle);
        GUI.EndGroup();
    }

    /// <summary>
    /// Adds val to an existing count, clamped at zero, and returns the old count minus the new one:
    /// 3 with val -5 becomes 0 and returns 3, and 3 with val +2 becomes 5 and returns -2; an object
    /// with no entry returns 0.
    /// </summary>
    private int ChangeValueOnElement(CraftedObject co, int val)
    {
        int tmp = 0;

        if (craftedObjectsInDropOff.ContainsKey(co))
        {
            tmp = Mathf.Max(craftedObjectsInDropOff[co] + val, 0);
            int ret = craftedObjectsInDropOff[co];
            craftedObjectsInDropOff[co] = tmp;
            ret -= tmp;
            return ret;
        }
        return 0;
    }

    private void AddNewElementsToDictionary(List<CraftedObject> cos)
    {
        for (int i = 0; i < cos.Count; i++)
        {
            if (!craftedObjectsInDropOff.ContainsKey(cos[i]))
            {
                craftedObjectsInDropOff.Add(cos[i], 0);
            }
        }
    }
    #region getset

    public bool interactingDropoff
    {
        set { this._interactingDropoff = value; }
    }
    public Player playerInteracting
    {
        // Setting a player also opens the display, so no separate call is needed.
        set { this._playerInteracting = value; this.interactingDropoff = true; }
    }
    public Dictionary<CraftedObject, int> craftedObjectsInDropOff
    {
        get { return _craftedObjectsInDropOff; }
        set { _craftedObjectsInDropOff = value; }
    }
    public List<CraftedObject> craftableObjects
    {
        get { return _craftableObjects; }
        // Adds the missing keys after the swap and keeps existing counts.
        set { _craftableObjects = value; AddNewElementsToDictionary(value); }
    }
    #endregion
}
