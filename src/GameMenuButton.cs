/*
 * Toggles a menu button's overlay sprites. Locked shows the block sprite when on, Pressent hides
 * the soon sprite when on, and Stars shows one star sprite.
 */
using UnityEngine;

public class GameMenuButton : MonoBehaviour {
	

	public UILabel label;
	public UISprite backImage;
	public UISprite block;
	public UISprite soon;
	
	
	public UISprite oneStar;
	public UISprite twoStars;
	public UISprite threeStars;
	
	void Start () {
	
	}
	
	public void Locked(bool on)
	{
		block.gameObject.SetActiveRecursively(on);
	}
	
	
	public void Pressent(bool on)
	{
		soon.gameObject.SetActiveRecursively(!on);
	}
	
	public void Stars(int num)
	{
		// All three sprites are hidden first, so 1 to 3 shows only the matching sprite and any
		// other number shows none.
		oneStar.gameObject.active = false;
		twoStars.gameObject.active = false;
		threeStars.gameObject.active = false;
		
		switch (num)
		{
			case 1:
			{
				oneStar.gameObject.active = true;
				break;
			}
			case 2:
			{
				twoStars.gameObject.active = true;
				break;
			}
			case 3:
			{
				threeStars.gameObject.active = true;
				break;
			}
			
		}
	}
	
	
	void Update () {
	
	}
}
