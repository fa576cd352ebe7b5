/*
 * Shows a localized tooltip, looked up by tooltipString, while the mouse is over this object,
 * unless the GUI is waiting for the user or the key is empty.
 */
using UnityEngine;

public class TooltipOnMouseOver : MonoBehaviour {

    private bool drawTooltip;

    public string tooltipString = string.Empty;

    private void OnMouseEnter() {
        drawTooltip = !GUIController.get.waitingForUser && tooltipString != string.Empty;
    }

    private void OnMouseExit() {
        drawTooltip = false;
    }
    
    private void OnGUI() {
        if (drawTooltip)
            GUIUtilities.DrawTooltip(Local.STR[tooltipString], Styles.get.tooltip);
    }
}
