/*
 * Holds one number plate's display, pricing and transform data. Its unique code, a hash of the
 * lowercased code plus number, keys the plate's saved fields and is used to spot duplicates.
 */
using UnityEngine;

[System.Serializable]
	public class PlateData
	{
		public PlateType type;
		public string name = string.Empty;
		public string model = string.Empty;
		public string previewModel = string.Empty;
		
		public string code = string.Empty;
		public string number = string.Empty;

		public int price;

		public Vector3 pos;
		public Quaternion rot;
		public Vector3 scale;
		
		public string bodyMeshName;

		public enum PlateType{Short, Long, Special};
		
		public PlateData()
		{
			//Constructor
		}
		
		public string getUniqueCode()
		{
			int hashcode;
			hashcode = (code.ToLower() + number.ToLower()).GetHashCode();
			int testhashcode = Mathf.Abs(hashcode);
			return testhashcode.ToString();
		}

		public string getPlateType()
		{
			// Only Long is kept apart: Short and Special are both written as "Short", and
			// setPlateType maps anything except "Long" to Short.
			if (type == PlateType.Long)
			{
				return "Long";
			}
			return "Short";
		}

		public void setPlateType(string t)
		{
			if (t == "Long")
			{
				type = PlateType.Long;
			}
			else
			{
				type = PlateType.Short;
			}
		}

	}
