/*
 * Holds one language's audio clip and animation name for a dialog line; the constructor gives both
 * fields a starting value.
 */
using System;
using UnityEngine;

namespace DialogSystem
{
    [System.Serializable]
    public class CultureDialog
    {
        public AudioClip audio;

        public string animation =string.Empty;


        public CultureDialog()
        {
           audio=new AudioClip();
           animation=string.Empty;
        }
    }
}
