/*
 * Runs race commentary: it holds a priority-sorted queue of audio events, plays its head on this
 * object's AudioSource and appends each played line to a history file. Awake loads one event list
 * per category from Resources. Other code feeds the queue through AddRandomEventOfType,
 * AddEventWithKey, AddRandomEvent or AddEvent, and each list is walked in order through its own
 * index field. Update works once per second of game time: it counts down the expiry of every
 * queued event and the play length of the current one, then removes the current one, which starts
 * the next. Stop pauses all of this, and an empty queue is refilled from the general list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CommentaryManager : MonoBehaviour {

    /// <summary>
    /// Optional label that shows the queue contents each frame; when it is null the text is built
    /// and then dropped.
    /// </summary>
    public UILabelDynamic debugLabel;

    /// <summary>
    /// Event at the head of the sorted queue when playNextAudio last ran; it stays in audioQueue
    /// while it plays and leaves when Update removes it.
    /// </summary>
    public AudioEvent currentEvent = null;

    /// <summary>
    /// Event that playNextAudio last started; used to skip a repeated file and to stop a blend line
    /// being queued right after another blend line.
    /// </summary>
    [HideInInspector]
    public AudioEvent lastEvent = null;

    /// <summary>
    /// Pending events, holding at most one event per AudioEventType because AddEvent rejects a
    /// second of the same type; holds copies, not the loaded list items.
    /// </summary>
    public List<AudioEvent> audioQueue = null;

    /// <summary>
    /// Time.time of the last one-second tick in Update.
    /// </summary>
    [HideInInspector]
    public float lastTime = 0.0f;

    /// <summary>
    /// File name made absolute in Awake by prefixing Application.dataPath.
    /// </summary>
    public string dumpFile = "CommentaryHistory.txt";
    /// <summary>
    /// When true, playNextAudio swaps a head event whose filename matches the last one played for
    /// another event of the same type.
    /// </summary>
    public bool addRandomEventFlag = true;

    public string _____________________________________________________ = "_____________________________________________________";

    /// <summary>
    /// Cursor into the matching list, advanced by getNextAudioEventFromList before each read; the
    /// same pattern holds for every category below.
    /// </summary>
    public int indexOfSpecificMessages = 0;
    /// <summary>
    /// Resources path of an AudioEventsData asset; a missing asset leaves the list below null, and
    /// requests for that category then add nothing.
    /// </summary>
    public string specificMessagesFile = "specificMessages";
    [HideInInspector]
    public List<AudioEvent> specificMessages = null;

    public int indexOfGeneralMessages = 0;
    public string generalMessagesFile = "generalMessages";
    [HideInInspector]
    public List<AudioEvent> generalMessages = null;

    public int indexOfBlendingMessages = 0;
    public string blendingMessagesFile = "blendingMessages";
    [HideInInspector]
    public List<AudioEvent> blendingMessages = null;

    public int indexOfBeforeRaceMessages = 0;
    public string beforeRaceMessagesFile = "beforeRaceMessages";
    [HideInInspector]
    public List<AudioEvent> beforeRaceMessages = null;

    public int indexOfStartingRaceMessages = 0;
    public string startingRaceMessagesFile = "startingRaceMessages";
    [HideInInspector]
    public List<AudioEvent> startingRaceMessages = null;

    public int indexOfAfterStartingRaceMessages = 0;
    public string afterStartingRaceMessagesFile = "afterStartingRaceMessages";
    [HideInInspector]
    public List<AudioEvent> afterStartingRaceMessages = null;

    public int indexOfDistance25Messages = 0;
    public string distance25MessagesFile = "distance25Messages";
    [HideInInspector]
    public List<AudioEvent> distance25Messages = null;

    public int indexOfDistance50Messages = 0;
    public string distance50MessagesFile = "distance50Messages";
    [HideInInspector]
    public List<AudioEvent> distance50Messages = null;

    public int indexOfDistance75Messages = 0;
    public string distance75MessagesFile = "distance75Messages";
    [HideInInspector]
    public List<AudioEvent> distance75Messages = null;

    public int indexOfDistance99Messages = 0;
    public string distance99MessagesFile = "distance99Messages";
    [HideInInspector]
    public List<AudioEvent> distance99Messages = null;

    public int indexOfAfterCrossingMessages = 0;
    public string afterCrossingMessagesFile = "afterCrossingMessages";
    [HideInInspector]
    public List<AudioEvent> afterCrossingMessages = null;

    public int indexOfBoostMessages = 0;
    public string boostMessagesFile = "boostMessages";
    [HideInInspector]
    public List<AudioEvent> boostMessages = null;

    public int indexOfOvertakingMessages = 0;
    public string overtakingMessagesFile = "overtakingMessages";
    [HideInInspector]
    public List<AudioEvent> overtakingMessages = null;

    public int indexOfTimerMessages = 0;
    public string timerMessagesFile = "timerMessages";
    [HideInInspector]
    public List<AudioEvent> timerMessages = null;

    public int indexOfLapMessages = 0;
    public string lapMessagesFile = "lapMessages";
    [HideInInspector]
    public List<AudioEvent> lapMessages = null;

    public int indexOfCheckpointMessages = 0;
    public string checkpointMessagesFile = "checkpointMessages";
    [HideInInspector]
    public List<AudioEvent> checkpointMessages = null;

    /// <summary>
    /// Gate for AddEvent and Update; false until Start calls Play.
    /// </summary>
    private bool shouldPlay = false;

    /// <summary>
    /// Stops new events from entering the queue and freezes the timers in Update; the clip already
    /// on the AudioSource keeps playing.
    /// </summary>
    public void Stop()
    {
        shouldPlay = false;
    }

    /// <summary>
    /// Allows events to be queued and restarts the countdowns in Update.
    /// </summary>
    public void Play()
    {
        shouldPlay = true;
    }

    /// <summary>
    /// Prepares the history file and fills each category list from its asset.
    /// </summary>
    void Awake()
    {
        // Relative names are resolved against the data folder; the header line marks where each
        // loaded level's history starts in the appended file. A folder that can't be written leaves
        // the history out and the commentary plays on.
        dumpFile = Application.dataPath + "/" + dumpFile;
        try
        {
            System.IO.File.AppendAllText(dumpFile, "\r\n-------------------------------------------------------------------------\r\n" + Application.loadedLevelName + "\r\n-------------------------------------------------------------------------\r\n");
        }
        catch (System.Exception)
        {
        }

        // Created here, before any other script's Start could call AddEvent on this component.
        audioQueue = new List<AudioEvent>();

        // Each list is the asset's own items list; AddEvent later queues copies, so queue changes
        // don't touch the asset data.
        AudioEventsData specificAEData = (AudioEventsData)Resources.Load(specificMessagesFile, typeof(AudioEventsData));
        if (specificAEData)
        {
            specificMessages = specificAEData.items;
        }

        AudioEventsData generalAEData = (AudioEventsData)Resources.Load(generalMessagesFile, typeof(AudioEventsData));
        if (generalAEData)
        {
            generalMessages = generalAEData.items;
        }

        AudioEventsData blendingAEData = (AudioEventsData)Resources.Load(blendingMessagesFile, typeof(AudioEventsData));
        if (blendingAEData)
        {
            blendingMessages = blendingAEData.items;
        }

        AudioEventsData beforeraceAEData = (AudioEventsData)Resources.Load(beforeRaceMessagesFile, typeof(AudioEventsData));
        if (beforeraceAEData)
        {
            beforeRaceMessages = beforeraceAEData.items;
        }

        AudioEventsData startingraceAEData = (AudioEventsData)Resources.Load(startingRaceMessagesFile, typeof(AudioEventsData));
        if (startingraceAEData)
        {
            startingRaceMessages = startingraceAEData.items;
        }

        AudioEventsData afterStartingRaceAEData = (AudioEventsData)Resources.Load(afterStartingRaceMessagesFile, typeof(AudioEventsData));
        if (afterStartingRaceAEData)
        {
            afterStartingRaceMessages = afterStartingRaceAEData.items;
        }

        AudioEventsData distance25AEData = (AudioEventsData)Resources.Load(distance25MessagesFile, typeof(AudioEventsData));
        if (distance25AEData)
        {
            distance25Messages = distance25AEData.items;
        }

        AudioEventsData distance50AEData = (AudioEventsData)Resources.Load(distance50MessagesFile, typeof(AudioEventsData));
        if (distance50AEData)
        {
            distance50Messages = distance50AEData.items;
        }

        AudioEventsData distance75AEData = (AudioEventsData)Resources.Load(distance75MessagesFile, typeof(AudioEventsData));
        if (distance75AEData)
        {
            distance75Messages = distance75AEData.items;
        }

        AudioEventsData distance99AEData = (AudioEventsData)Resources.Load(distance99MessagesFile, typeof(AudioEventsData));
        if (distance99AEData)
        {
            distance99Messages = distance99AEData.items;
        }

        AudioEventsData afterCrossingAEData = (AudioEventsData)Resources.Load(afterCrossingMessagesFile, typeof(AudioEventsData));
        if (afterCrossingAEData)
        {
            afterCrossingMessages = afterCrossingAEData.items;
        }

        AudioEventsData boostAEData = (AudioEventsData)Resources.Load(boostMessagesFile, typeof(AudioEventsData));
        if (boostAEData)
        {
            boostMessages = boostAEData.items;
        }

        AudioEventsData overtakingAEData = (AudioEventsData)Resources.Load(overtakingMessagesFile, typeof(AudioEventsData));
        if (overtakingAEData)
        {
            overtakingMessages = overtakingAEData.items;
        }

        AudioEventsData timerAEData = (AudioEventsData)Resources.Load(timerMessagesFile, typeof(AudioEventsData));
        if (timerAEData)
        {
            timerMessages = timerAEData.items;
        }

        AudioEventsData lapAEData = (AudioEventsData)Resources.Load(lapMessagesFile, typeof(AudioEventsData));
        if (lapAEData)
        {
            lapMessages = lapAEData.items;
        }

        AudioEventsData checkpointAEData = (AudioEventsData)Resources.Load(checkpointMessagesFile, typeof(AudioEventsData));
        if (checkpointAEData)
        {
            checkpointMessages = checkpointAEData.items;
        }

    }

    /// <summary>
    /// Commentary starts on the first frame without any outside call.
    /// </summary>
    void Start()
    {
        Play();
    }

    /// <summary>
    /// Queues the next event of the given category in round-robin order; types without a case here
    /// leave the list null, so nothing is queued.
    /// </summary>
    public void AddRandomEventOfType(AudioEvent.AudioEventType eType)
    {
        Debug.Log("AddRandomEventOfType: " + AudioEvent.GetString(eType));
				
        List<AudioEvent> l = null;

        switch( eType )
        {
            case AudioEvent.AudioEventType.BeforeRace:
                l = beforeRaceMessages;
            break;
            
            case AudioEvent.AudioEventType.StartingRace:
                l = startingRaceMessages;
            break;
            
            case AudioEvent.AudioEventType.AfterStartingRace:
                l = afterStartingRaceMessages;
            break;
            
            case AudioEvent.AudioEventType.Distance25:
                l = distance25Messages;
            break;
            
            case AudioEvent.AudioEventType.Distance50:
                l = distance50Messages;
            break;
            
            case AudioEvent.AudioEventType.Distance75:
                l = distance75Messages;
            break;
            
            case AudioEvent.AudioEventType.Distance99:
                l = distance99Messages;
            break;
            
            case AudioEvent.AudioEventType.AfterCrossing:
                l = afterCrossingMessages;
            break;
            
            case AudioEvent.AudioEventType.Boost:
                l = boostMessages;
            break;
            
            case AudioEvent.AudioEventType.Overtaking:
                l = overtakingMessages;
            break;
            
            case AudioEvent.AudioEventType.Specific:
                l = specificMessages;
            break;
            
            case AudioEvent.AudioEventType.Timer:
                l = timerMessages;
            break;
            
            case AudioEvent.AudioEventType.Lap:
                l = lapMessages;
            break;
            
            case AudioEvent.AudioEventType.Checkpoint:
                l = checkpointMessages;
            break;
        }

        // A null or empty list gives null, which AddEvent ignores.
        AudioEvent a = getNextAudioEventFromList(l, eType);
        AddEvent(a);
    }

    /// <summary>
    /// Queues the first event in the category's list whose key equals eKey; if no key matches,
    /// nothing is added.
    /// </summary>
    public void AddEventWithKey(string eKey, AudioEvent.AudioEventType eType)
    {
        List<AudioEvent> l = null;

        switch( eType )
        {
            case AudioEvent.AudioEventType.BeforeRace:
                l = beforeRaceMessages;
            break;
            
            case AudioEvent.AudioEventType.StartingRace:
                l = startingRaceMessages;
            break;
            
            case AudioEvent.AudioEventType.AfterStartingRace:
                l = afterStartingRaceMessages;
            break;
            
            case AudioEvent.AudioEventType.Distance25:
                l = distance25Messages;
            break;
            
            case AudioEvent.AudioEventType.Distance50:
                l = distance50Messages;
            break;
            
            case AudioEvent.AudioEventType.Distance75:
                l = distance75Messages;
            break;
            
            case AudioEvent.AudioEventType.Distance99:
                l = distance99Messages;
            break;
            
            case AudioEvent.AudioEventType.AfterCrossing:
                l = afterCrossingMessages;
            break;
            
            case AudioEvent.AudioEventType.Boost:
                l = boostMessages;
            break;
            
            case AudioEvent.AudioEventType.Overtaking:
                l = overtakingMessages;
            break;
            
            case AudioEvent.AudioEventType.Specific:
                l = specificMessages;
            break;
            
            case AudioEvent.AudioEventType.Timer:
                l = timerMessages;
            break;
            
            case AudioEvent.AudioEventType.Lap:
                l = lapMessages;
            break;
            
            case AudioEvent.AudioEventType.Checkpoint:
                l = checkpointMessages;
            break;
        }

        // Stops at the first match, so a duplicate key later in the list is never used.
        foreach(AudioEvent a in l)
        {
            if ( a.key == eKey )
            {
                AddEvent(a);
                break;
            }
        }
    }

    /// <summary>
    /// Queues a copy of e unless commentary is stopped or an event of the same type is already
    /// waiting, and may cut to the next event when the current clip is at one of its blend points.
    /// </summary>
    public void AddEvent(AudioEvent e)
    {
        if( e == null || shouldPlay == false)
        {
            return;
        }

        // One event per type: a second Boost while one Boost is queued is dropped, not stacked.
        bool shouldAdd = true;
        foreach (AudioEvent a in audioQueue)
        {
            if (a.type == e.type)
            {
                shouldAdd = false;
                break;
            }
        }

        // A blend point counts when the remaining time lies within 0.35 s of any entry in
        // currentEvent.blendIntervals.
        bool shouldTimeBlend = false;
        if (currentEvent != null && currentEvent.aClip != null)
        {
            foreach (float f in currentEvent.blendIntervals)
            {
                float currentEventLengthThatIsPlayed = 0.0f;
                // A negative playLength counts as zero, so the remaining time is then the full
                // clip length.
                if (currentEvent.playLength >= 0.0f)
                {
                    currentEventLengthThatIsPlayed = currentEvent.playLength;
                }
                float audioTimeRemaining = currentEvent.aClip.length - currentEventLengthThatIsPlayed;
                
                // Example: clip length 6.0, playLength 2 gives 4.0 remaining; an interval of 4.2
                // matches because 4.0 lies between 3.85 and 4.55.
                if (audioTimeRemaining > f - 0.35f && audioTimeRemaining < f + 0.35f)
                {
                    shouldTimeBlend = true;
                }
            }
        }

        if (shouldAdd)
        {
            // The copy keeps the loaded list items unchanged while Update counts down expireTime
            // and playLength on the queued one.
            AudioEvent ae = new AudioEvent(e);
            audioQueue.Add(ae);

            // Without a blend point, the new event waits until Update removes the current one.
            if (shouldTimeBlend)
            {
                playNextAudio();
            }
        }
    }

    /// <summary>
    /// Removing the head and calling playNextAudio is how the queue moves on to the next line;
    /// removing null changes nothing but still picks a new head.
    /// </summary>
    public void RemoveEvent(AudioEvent e)
    {
        audioQueue.Remove(e);
        playNextAudio();
    }

    /// <summary>
    /// Queues the next Specific message in round-robin order.
    /// </summary>
    public void AddRandomEvent()
    {
        AudioEvent a = getNextAudioEventFromList(specificMessages, AudioEvent.AudioEventType.Specific);
        AddEvent(a);
    }

    /// <summary>
    /// Chooses the lowest priority value in the queue, plays it and records it in the history file
    /// and in lastEvent.
    /// </summary>
    private void playNextAudio()
    {

        // A blend line goes in between two real lines: only when more than one event is queued and
        // the line just played was not itself a blend line, matched by key.
        if (blendingMessages != null && blendingMessages.Count > 0)
        {
            bool foundKey = false;
            foreach (AudioEvent ae in blendingMessages)
            {
                if (lastEvent != null && ae.key == lastEvent.key)
                {
                    foundKey = true;
                    break;
                }
            }

            if (!foundKey && audioQueue.Count > 1)
            {
                // It gets the Blend type, so AddEvent's one-per-type rule does not hold for it,
                // and it takes its place by priority in the sort below.
                AudioEvent ae = new AudioEvent(getNextAudioEventFromList(blendingMessages, AudioEvent.AudioEventType.Blend));
                audioQueue.Add(ae);
            }
        }


        // Ascending sort, so the smallest priority number plays first; List.Sort is not stable, so
        // events of equal priority may come out in any order.
        audioQueue.Sort(
            delegate(AudioEvent x, AudioEvent y)
            {
                return x.priority.CompareTo(y.priority);
            }
        );

        if (audioQueue.Count > 0)
        {
            currentEvent = audioQueue[0];
        }
        else
        {
            currentEvent = null;
        }


        if (currentEvent == null)
        {
            return;
        }

        // Example: the last play was a boost clip and the head has the same filename; it is
        // removed, which runs playNextAudio again for the rest of the queue, and then the next
        // boost entry in round-robin order is queued.
        if (addRandomEventFlag && lastEvent != null && currentEvent.filename == lastEvent.filename)
        {
            AudioEvent repeated = currentEvent;
            RemoveEvent(repeated);
            AddRandomEventOfType(repeated.type);
            return;
        }

        // Clips are loaded only when first played, not when the lists are loaded in Awake.
        if (currentEvent.aClip == null)
        {
            currentEvent.LoadAudio();
        }

        // Uses the legacy Component.audio shortcut, so this object needs an AudioSource; a clip
        // that still fails to load is skipped silently but is still logged and recorded as
        // lastEvent.
        audio.clip = currentEvent.aClip;
        audio.loop = false;
        if ((audio.clip != null))
        {
            audio.Play();
        }

        dumpToFile(currentEvent);
        lastEvent = currentEvent;
    }

    /// <summary>
    /// Appends one line per played event; write errors are swallowed so that logging can't stop
    /// playback.
    /// </summary>
    private void dumpToFile(AudioEvent anEvent)
    {
        // Example line: "<local time>: <type text> - <key>.ogg" followed by CRLF, using
        // AudioEvent.GetString for the type.
        string s = DateTime.Now.ToString() + ": " + AudioEvent.GetString(anEvent.type) + " - " + anEvent.key + ".ogg\r\n";

        try
        {
            System.IO.File.AppendAllText(dumpFile, s);
        }
        catch (System.Exception)
        {
        }

        // The path goes to the console only when a Manager instance exists and its Release flag is
        // false.
        if (Manager.Instance != null && Manager.Instance.Release == false)
        {
            Debug.Log("dumpFile: " + dumpFile);
        }
    }

    /// <summary>
    /// Picks a uniformly random entry; null or empty lists give null.
    /// </summary>
    private AudioEvent getRandomAudioEventFromList(List<AudioEvent> l)
    {
        if (l == null || l.Count == 0)
        {
            return null;
        }

        // Random.Range with int arguments excludes the upper bound, so the index runs 0 to Count -
        // 1.
        int nextIndex = UnityEngine.Random.Range(0, l.Count);

        return l[nextIndex];
    }

    /// <summary>
    /// Advances the category's own index field and returns l at that index, so callers must pass
    /// the list that belongs to t.
    /// </summary>
    private AudioEvent getNextAudioEventFromList(List<AudioEvent> l, AudioEvent.AudioEventType t)
    {
        if (l == null || l.Count == 0)
        {
            return null;
        }

        // Types not listed in the switch read index 0.
        int nextIndex = 0;

        switch (t)
        {
            // The index moves before it is read, wrapping to 0 after the last slot: with 3 items
            // and a start value of 0, calls return 1, 2, 0, 1 and so on; with 1 item the result is
            // always 0.
            case AudioEvent.AudioEventType.BeforeRace:
                if (indexOfBeforeRaceMessages < beforeRaceMessages.Count - 1)
                {
                    ++indexOfBeforeRaceMessages;
                }
                else
                {
                    indexOfBeforeRaceMessages = 0;
                }

                nextIndex = indexOfBeforeRaceMessages;
                break;

            case AudioEvent.AudioEventType.StartingRace:
                if (indexOfStartingRaceMessages < startingRaceMessages.Count - 1)
                {
                    ++indexOfStartingRaceMessages;
                }
                else
                {
                    indexOfStartingRaceMessages = 0;
                }

                nextIndex = indexOfStartingRaceMessages;
                break;

            case AudioEvent.AudioEventType.AfterStartingRace:
                if (indexOfAfterStartingRaceMessages < afterStartingRaceMessages.Count - 1)
                {
                    ++indexOfAfterStartingRaceMessages;
                }
                else
                {
                    indexOfAfterStartingRaceMessages = 0;
                }

                nextIndex = indexOfAfterStartingRaceMessages;
                break;

            case AudioEvent.AudioEventType.Distance25:
                if (indexOfDistance25Messages < distance25Messages.Count - 1)
                {
                    ++indexOfDistance25Messages;
                }
                else
                {
                    indexOfDistance25Messages = 0;
                }

                nextIndex = indexOfDistance25Messages;
                break;

            case AudioEvent.AudioEventType.Distance50:
                if (indexOfDistance50Messages < distance50Messages.Count - 1)
                {
                    ++indexOfDistance50Messages;
                }
                else
                {
                    indexOfDistance50Messages = 0;
                }

                nextIndex = indexOfDistance50Messages;
                break;

            case AudioEvent.AudioEventType.Distance75:
                if (indexOfDistance75Messages < distance75Messages.Count - 1)
                {
                    ++indexOfDistance75Messages;
                }
                else
                {
                    indexOfDistance75Messages = 0;
                }

                nextIndex = indexOfDistance75Messages;
                break;

            case AudioEvent.AudioEventType.Distance99:
                if (indexOfDistance99Messages < distance99Messages.Count - 1)
                {
                    ++indexOfDistance99Messages;
                }
                else
                {
                    indexOfDistance99Messages = 0;
                }

                nextIndex = indexOfDistance99Messages;
                break;

            case AudioEvent.AudioEventType.AfterCrossing:
                if (indexOfAfterCrossingMessages < afterCrossingMessages.Count - 1)
                {
                    ++indexOfAfterCrossingMessages;
                }
                else
                {
                    indexOfAfterCrossingMessages = 0;
                }

                nextIndex = indexOfAfterCrossingMessages;
                break;

            case AudioEvent.AudioEventType.Blend:
                if (indexOfBlendingMessages < blendingMessages.Count - 1)
                {
                    ++indexOfBlendingMessages;
                }
                else
                {
                    indexOfBlendingMessages = 0;
                }

                nextIndex = indexOfBlendingMessages;
                break;

            case AudioEvent.AudioEventType.General:
                if (indexOfGeneralMessages < generalMessages.Count - 1)
                {
                    ++indexOfGeneralMessages;
                }
                else
                {
                    indexOfGeneralMessages = 0;
                }

                nextIndex = indexOfGeneralMessages;
                break;

            case AudioEvent.AudioEventType.Specific:
                if (indexOfSpecificMessages < specificMessages.Count - 1)
                {
                    ++indexOfSpecificMessages;
                }
                else
                {
                    indexOfSpecificMessages = 0;
                    
                }

                nextIndex = indexOfSpecificMessages;
                break;

            case AudioEvent.AudioEventType.Boost:
                if (indexOfBoostMessages < boostMessages.Count - 1)
                {
                    ++indexOfBoostMessages;
                }
                else
                {
                    indexOfBoostMessages = 0;
                }

                nextIndex = indexOfBoostMessages;
                break;

            case AudioEvent.AudioEventType.Overtaking:
                if (indexOfOvertakingMessages < overtakingMessages.Count - 1)
                {
                    ++indexOfOvertakingMessages;
                }
                else
                {
                    indexOfOvertakingMessages = 0;
                }

                nextIndex = indexOfOvertakingMessages;
                break;

            case AudioEvent.AudioEventType.Timer:
                if (indexOfTimerMessages < timerMessages.Count - 1)
                {
                    ++indexOfTimerMessages;
                }
                else
                {
                    indexOfTimerMessages = 0;
                }

                nextIndex = indexOfTimerMessages;
                break;

            case AudioEvent.AudioEventType.Lap:
                if (indexOfLapMessages < lapMessages.Count - 1)
                {
                    ++indexOfLapMessages;
                }
                else
                {
                    indexOfLapMessages = 0;
                }

                nextIndex = indexOfLapMessages;
                break;

            case AudioEvent.AudioEventType.Checkpoint:
                if (indexOfCheckpointMessages < checkpointMessages.Count - 1)
                {
                    ++indexOfCheckpointMessages;
                }
                else
                {
                    indexOfCheckpointMessages = 0;
                }

                nextIndex = indexOfCheckpointMessages; 
                break;
        }

        // The index is checked against the category field's Count, not against l.Count; the two
        // are the same when callers pass the matching list.
        return l[nextIndex];
    }

    /// <summary>
    /// Runs the one-second countdowns, keeps the queue from staying empty and refreshes the debug
    /// label on every frame.
    /// </summary>
    void Update()
    {
        if (shouldPlay == false)
        {
            return;
        }

        // Ticks go by wall-clock seconds since the last tick, and each tick counts as exactly one
        // second whatever elapsedTime is.
        float elapsedTime = Time.time - lastTime;

        if (elapsedTime >= 1.0f)
        {
            // lastTime moves only while the queue is non-empty, so the first tick after the queue
            // refills comes on the next frame.
            if (audioQueue.Count > 0)
            {
                // Every queued event, the playing one included, loses one unit of expiry per tick.
                for (int i = 0; i < audioQueue.Count; ++i)
                {
                    --audioQueue[i].expireTime;
                }

                // Removal by expiry does not stop the AudioSource, so a clip that is playing runs
                // to its end.
                checkForExpiredEvents(elapsedTime);


                // playLength counts whole ticks down to zero; at zero or below, or when there is
                // no current event, the head is removed and the next event starts.
                if (currentEvent != null && currentEvent.playLength > 0.0f)
                {
                    --currentEvent.playLength;
                }
                else
                {
                    RemoveEvent(currentEvent);
                }

                lastTime = Time.time;
            }
        }

        // Runs on every frame, even between ticks, so an empty queue is refilled with the next
        // General message at once.
        if (audioQueue.Count <= 0)
        {
            AudioEvent a = getNextAudioEventFromList(generalMessages, AudioEvent.AudioEventType.General);
            AddEvent(a);
        }


        updateDebugLabel();
    }

    /// <summary>
    /// Removes every event whose expireTime has reached zero or less.
    /// </summary>
    private void checkForExpiredEvents(float elapsedTime)
    {
        // Matches are collected first because removing inside the index loop would shift later
        // entries and skip some.
        List<AudioEvent> tmpEvents = new List<AudioEvent>();

        for (int i = 0; i < audioQueue.Count; ++i)
        {
            if (audioQueue[i].expireTime <= 0)
            {
                tmpEvents.Add(audioQueue[i]);
            }
        }

        for (int i = 0; i < tmpEvents.Count; ++i)
        {
            audioQueue.Remove(tmpEvents[i]);
        }
    }

    /// <summary>
    /// Builds a text table of type, priority and expiry in queue order and puts it on debugLabel
    /// when one is set.
    /// </summary>
    private void updateDebugLabel()
    {
        string s = "Audio Type - Priority - Expiry\n--------------------------------------------";
        for (int i = 0; i < audioQueue.Count; ++i)
        {
            AudioEvent ae = audioQueue[i];
            string s2 = AudioEvent.GetString(ae.type);
            // The header has no trailing newline, so only the first row adds one in front.
            if (i == 0)
            {
                s = s + "\n" + s2 + " - " + ae.priority.ToString() + " - " + ae.expireTime.ToString() + "\n";
            }
            else
            {
                s = s + s2 + " - " + ae.priority.ToString() + " - " + ae.expireTime.ToString() + "\n";
            }
        }

        if (debugLabel != null)
        {
            debugLabel.TextKey = s;
        }
    }
}
