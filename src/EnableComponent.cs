using UnityEngine;

public class EnableComponent : MonoBehaviour 
{
    public string compName;
    
	// Use this for initialization
	void Start () 
    {
		// An empty name skips the search; a null name would throw on Length.
		if(compName.Length > 0)
        {
            enableComponent(compName);
        }
	}

    // cName just to reduce confusion between self and component...
    public void enableComponent(string cName)
    {
		MonoBehaviour[] comps = GetComponents<MonoBehaviour>();	
        foreach(MonoBehaviour c in comps)
        {
			// Matches on the short type name and enables only the first match.
			if(c.GetType().Name == cName)
		    {
                c.enabled = true;
                break;
		    }
        }
    }
}
