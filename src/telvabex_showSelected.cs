/*
 * Shows the selected item's LevelInformation name in selectedLabel, either through an enabled
 * UILocalize2 by setting its key and forcing a refresh, or else as plain text. Items without
 * LevelInformation are ignored.
 */
using UnityEngine;

public class telvabex_showSelected : MonoBehaviour 
{
    public UILabel selectedLabel;

    void Start()
    {

    }

    void OnSelectItem(GameObject obj)
    {        
        LevelInformation l = obj.GetComponent<LevelInformation>();
        if (l)
        {

            UILocalize2 loc = selectedLabel.GetComponent<UILocalize2>();
            if (loc && loc.enabled)
            {
                loc.mLanguage = LanguageCode.N;
                loc.key = l.name;
                loc.OnLocalize();
            }
            else
            {
                selectedLabel.text = l.name;
            }
        }
    }
}
