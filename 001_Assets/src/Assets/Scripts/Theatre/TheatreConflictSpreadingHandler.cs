using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A class to handle the spreading of conflict between two actors by
/// Drawing conflict lines from one actor to the other.
/// When conflict is spread at some interaction, new conflict lines are
/// created, and when the turn is over they are removed.
/// </summary>
public class TheatreConflictSpreadingHandler : MonoBehaviour
{
    /// <summary>
    /// The prefab instance from which the conflict lines will be instantiated.
    /// </summary>
    public GameObject _linePrefab;

    /// <summary>
    /// The amount of conflict lines to pre-instantiate.
    /// </summary>
    public int _linesToPreInstantiate;

    /// <summary>
    /// The offset for where the pods will appear relative to the target.
    /// </summary>
    public Vector3 _podOffsetOnTarget;

    /// <summary>
    /// List of all conflict lines that have been made.
    /// </summary>
    private List<ConflictLine> _lines;

    /// <summary>
    /// The amount of conflict lines being used at a given moment.
    /// Used to instantiate new conflict lines when a conflict is spread
    /// and there are no free lines. THIS MUST BE RESET AFTER THE TURN.
    /// </summary>
    private int _usedLines;

    /// <summary>
    /// The parent object of the spreading stuff.
    /// </summary>
    private GameObject _spreadParent;

    private void Start()
    {
        _lines = new List<ConflictLine>();
        _spreadParent = new GameObject("ConflictSpreadStuff");
        _spreadParent.transform.parent = gameObject.transform;
        _usedLines = 0;
        AddNLines(_linesToPreInstantiate);
    }

    /// <summary>
    /// Adds N line instances for conflict to draw on.
    /// </summary>
    /// <param name="n">The amount of lines to create</param>
    private void AddNLines(int n)
    {
        for (int i = 0; i < n; i++)
        {
            AddLine();
        }
    }

    /// <summary>
    /// Adds another line to the list by instantiating a prefab.
    /// Take note as to when to use this method.
    /// Makes the line child to the spreading handler.
    /// </summary>
    private void AddLine()
    {
        // Create the line object
        var lineObject = (GameObject)Instantiate(_linePrefab);
        lineObject.name = "ConflictLine" + _lines.Count;
        lineObject.transform.parent = _spreadParent.transform;

        // Add it to the list
        _lines.Add(lineObject.GetComponent<ConflictLine>());
    }

    /// <summary>
    /// Adds a new spreading of conflict from one to another.
    /// </summary>
    /// <param name="subject">Subject of the conflict</param>
    /// <param name="target">Target of the conflict</param>
    public void AddSpreading(GameObject subject, GameObject target)
    {
        lock (this)
        {
            // If there are no free lines, instantiate a new one to use.
            if (_usedLines >= _lines.Count)
            {
                AddLine();
            }

            // Set it up and increase the used number of lines
            _lines[_usedLines].PointFromAt(subject, target);
            _usedLines++;
        }
    }

    /// <summary>
    /// Clears the spreading lines from the turn, allowing them to be reused.
    /// </summary>
    public void ClearSpreading()
    {
        lock (this)
        {
            _usedLines = 0;
            foreach (var l in _lines)
            {
                l.Clear();
            }        
        }
    }
}
