using UnityEngine;

public class NumberPlate : MonoBehaviour {

	public UILabel code;
	public UILabel number;
	
	public int numberWeight;
	public float finalPrice;
	
	//initiate code and number label as text mesh
	void Start ()
	{
		if (code == null) {
			// The child names are case-sensitive, and these use a capital "Label".
			code = transform.FindChild("Label(code)").gameObject.GetComponent<UILabel>();
		}
		
		if (number == null) {
			number = transform.FindChild("Label(number)").gameObject.GetComponent<UILabel>();
		}

		UpdatePlate();
	}
	
	//update plate based on plate information from loading plate sceneanme
	void UpdatePlate()
	{
		// Goes on when only one of the labels is missing, and the missing one then fails on
		// assignment.
		if (code == null && number == null)
		{
			return;
		}

		code.text = PlayerPrefsWrapper.GetString("PlateCode", "XX");
		number.text = PlayerPrefsWrapper.GetString("PlateNumber", "12345");
	}
}
