/*
 * Turns trigger events on a checkpoint collider into messages. For each messageList entry whose
 * trigger kind matches the event and whose target is set, every listed method name is sent to that
 * target. The argument is the grandparent object of the collider that entered, so a collider with
 * fewer than two ancestors would throw.
 */
using UnityEngine;

public class CheckpointClass : MonoBehaviour {

    public enum CheckpointTrigger{
        OnCheckpointEnter,
        OnCheckpointExit,
        OnCheckpointStay
    }

    [System.Serializable]
    public class CPMessage
    {
        public string msg;
    }
    [System.Serializable]
    public class CheckpointMessage{
        public GameObject target;
        public CheckpointTrigger trigger;
        public CPMessage[] msgs;
    }

    public CheckpointMessage[] messageList;

    [HideInInspector]
    public int id=-1;

    void OnTriggerEnter(Collider theCollider)
    {
        foreach(CheckpointMessage cp in messageList)
        {
            if(cp.trigger==CheckpointTrigger.OnCheckpointEnter && cp.target!=null)
            {
                // DontRequireReceiver lets a target lack some of the listed methods without
                // raising an error.
                foreach(CPMessage msgStruct in cp.msgs)
                    cp.target.SendMessage(msgStruct.msg,theCollider.transform.parent.parent.gameObject,SendMessageOptions.DontRequireReceiver);
            }
            
        }
	}

    void OnTriggerExit(Collider theCollider)
    {
        foreach(CheckpointMessage cp in messageList)
        {
            if(cp.trigger==CheckpointTrigger.OnCheckpointExit && cp.target!=null)
            {
                foreach(CPMessage msgStruct in cp.msgs)
                cp.target.SendMessage(msgStruct.msg,theCollider.transform.parent.parent.gameObject,SendMessageOptions.DontRequireReceiver);
            }
            
        }
	}

    /// <summary>
    /// Unlike enter and exit, this fires on every physics step while the collider stays inside, so
    /// its messages repeat.
    /// </summary>
    void OnTriggerStay(Collider theCollider)
    {
        foreach(CheckpointMessage cp in messageList)
        {
            if(cp.trigger==CheckpointTrigger.OnCheckpointStay && cp.target!=null)
            {
                foreach(CPMessage msgStruct in cp.msgs)
                cp.target.SendMessage(msgStruct.msg,theCollider.transform.parent.parent.gameObject,SendMessageOptions.DontRequireReceiver);
            }
           
        }
	}

}
