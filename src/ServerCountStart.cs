using UnityEngine;

/// <summary>
/// Hides the countdown labels until Count is first called. It then shows the number, green above 5
/// and red at 5 or below, so 6 is green and 5 is red.
/// </summary>
public class ServerCountStart : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabelDynamic label;
    public int Counter = 0;

    // Use this for initialization
    void Start()
    {
        titleLabel.enabled = false;
        label.enabled = false;
    }
	
    public void Count(int count)
    {
        Counter = count;
        titleLabel.enabled = true;
        label.enabled = true;
        label.TextKey = count.ToString();
        if (count > 5)
            label.color = Color.green;
        else
            label.color = Color.red;
    }
    
}
