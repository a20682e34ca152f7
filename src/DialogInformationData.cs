/*
 * ScriptableObject asset that holds the dialog list, which DialogsManager copies from Resources at
 * startup.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogInformationData : ScriptableObject
{
    public List<DialogInformation> dialogInfoList;
}
