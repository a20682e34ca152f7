/*
 * Relays UI events to a target object as a named message carrying a fixed string argument. Press,
 * release, hover, click and hold events each lead to Send only when they match the selected
 * trigger, and OnHold resends every frame between press and release.
 */
using UnityEngine;

/// <summary>
/// A script to send the OnClick, OnPress and OnRelease events to a specified game object.
/// </summary>

public class UIButtonMessageParam : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnHold,
	}
	
	public GameObject target;
	public string functionName;
	public string parameter;
	public Trigger trigger;
	public bool includeChildren = false;
	
	bool isHolded = false;
	
	void OnHover (bool isOver)
	{
		if (isOver && trigger == Trigger.OnMouseOver ||
		    !isOver && trigger == Trigger.OnMouseOut)
		{
			Send();
		}
	}
	
	void OnPress (bool isPressed)
	{
		isHolded = isPressed;
	
		if (isPressed && trigger == Trigger.OnPress ||
		    !isPressed && trigger == Trigger.OnRelease)
		{
			Send();
		}
	}
	
	void OnClick ()
	{
		if (trigger == Trigger.OnClick)
		{
			Send();
		}
	}
	
	void Update ()
	{
		if (isHolded && trigger == Trigger.OnHold)
		{
			Send ();
		}
	}
	
	void Send ()
	{
		if (!enabled || !gameObject.active || string.IsNullOrEmpty(functionName))
		{
			return;
		}
		
		if (target == null)
		{
			// Without a target the message goes to this object, and the field keeps that value
			// afterwards.
			target = gameObject;
		}
		
		if (includeChildren) {
			// Includes the target itself as well as its children.
			Transform[] list = target.GetComponentsInChildren<Transform>();
				foreach(Transform t in list) {
					t.gameObject.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			target.SendMessage(functionName, parameter, SendMessageOptions.DontRequireReceiver);
		}
	}
}
