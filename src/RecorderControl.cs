/*
 * Message handlers that forward recording, stopping, playback, saving and loading to
 * EZReplayManager; stopping also switches the manager to mode 0.
 */
using UnityEngine;

public class RecorderControl : MonoBehaviour 
{
	
	void startRecording()
	{			
		EZReplayManager.record();
	}
	
	void stopRecording()
	{			
		EZReplayManager.stop();
		EZReplayManager.switchModeTo(0);
	}
	
	void playRecording(bool loop)
	{
		EZReplayManager.play(0, true, false, false);
	}
	
	void saveRecording(string filename)
	{	
		EZReplayManager.saveToFile(filename);
	}
	
	void loadRecording(string filename)
	{
		
		EZReplayManager.loadFromFile(filename);
		
	}
	
}
