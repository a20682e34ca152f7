/*
 * Relays an OnSelectItem message to a GarageGui found in the scene, if any, refreshing its item
 * display.
 */
using UnityEngine;

public class UpdateItemsGuiOnSelect : MonoBehaviour
{

 
    void OnSelectItem()
    {
        GarageGui gui = FindObjectOfType(typeof(GarageGui)) as GarageGui;
        if (gui)
            gui.UpdateItemsGui();
    }
}
