/*
 * Asset holding the list of AudioEvent entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioEventsData : ScriptableObject {
	public List<AudioEvent> items;
}
