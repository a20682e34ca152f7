/*
 * Keeps typed key/value data in memory and calls per-key listeners when a stored value changes.
 * Only chunks built with SaveType.SaveMemory store anything; for SaveLocally the setters do
 * nothing, the value getters return their default and HasKey is false. Dump writes entries as key,
 * ".type.", the type number, "=value=", the value and "-key-". Set parses that text back through
 * the string overload of SetValue, which rebuilds ints and floats. Each change runs
 * NotifyListeners for its key.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataChunk {

	string dataName;
	bool dataChanged ;
	bool locked;
	public bool Locked{get{return locked;} set{locked = value;}}

	/// <summary>
	/// Becomes true whenever a value is added or changed, and nothing in this class sets it back to
	/// false.
	/// </summary>
	public bool DataChanged {get{return dataChanged;}}

	Dictionary <string ,DataValue> memoryData = new Dictionary <string ,DataValue>();

	Dictionary <string ,ValueChangeListeners> valueChangeListener = new Dictionary <string ,ValueChangeListeners>();

	int dataSize ;
	


	public delegate void CallBack(object sender , object val);
	
	public enum DataType{
		Unknow,
		StringType,
		IntType,
		FloatType,
		TextureType,
		SerializableObject
	}
	
	public enum SaveType{
		SaveLocally = 1,
		SaveMemory = 2
	}
	
	SaveType type = SaveType.SaveLocally;
	public DataChunk(string name , SaveType type){
		dataName = name;
		this.type = type;
	}
	
	/// <summary>
	/// These strings delimit Dump's output and Set's input: each entry ends with
	/// typedKeysSeperator, a key joins its numeric type with keyTypeSeperator, and the value
	/// follows keyValueSeperator.
	/// </summary>
	static string typedKeysSeperator = "-key-";
	static string keyTypeSeperator = ".type.";
	static string keyValueSeperator = "=value=";
	public void SetInt(string key , int value){
		SetValue(key, DataType.IntType , value);
	}
	
	public int GetInt(string key , int defaultValue){
		// The cast unboxes the stored object, so a key holding a float or string makes it throw
		// InvalidCastException.
		return (int)GetValue (key, defaultValue);
	}
	
	public void SetDefaultInt(string key, int value){
		Debug.LogError("not implementet");
	}
	
	public int GetInt(string key){
		return (int)GetValue (key, 0);
	}
	
	public void SetFloat(string key , float value){
		SetValue(key, DataType.FloatType , value);
	}
	
	public float GetFloat(string key){
		return (float)GetValue (key, 0f);
	}
	
	public float GetFloat(string key , float defaultValue){
		return (float)GetValue (key, defaultValue);
	}
	
	public void SetString(string key , string value){
		SetValue(key, DataType.StringType , value);
	}
	
	public string GetString(string key){
		return (string)GetValue (key, string.Empty);
	}
	
	public string GetString(string key , string defaultValue){
		return (string)GetValue (key, defaultValue);
	}

	public void SetIcon(string key , Texture2D image){
		SetValue(key, DataType.TextureType , image);
	}
	public void SetIcon(string key , string imageData){
		SetValue(key, DataType.TextureType , imageData);
	}

	/// <summary>
	/// Icons are stored as text. With nothing stored, a fresh 2x2 texture is returned; otherwise a
	/// 1x1 texture is passed to utiles.setFromStringData together with the stored text.
	/// </summary>
	public Texture2D GetIcon(string key){
		string textureStringData =  (string)GetValue(key,string.Empty);
		if(textureStringData == string.Empty)
			return new Texture2D(2,2);
		Texture2D image = new Texture2D(1 ,1);
		utiles.setFromStringData(image,textureStringData);
		return image;
	}
	
	public string GetIconAsString(string key){
		return (string)GetValue(key,string.Empty);
	}
	
	/// <summary>
	/// HasKey is false for SaveLocally chunks, so those always get defaultValue here.
	/// </summary>
	public Texture2D GetIcon(string key , Texture2D defaultValue){
		if(!HasKey(key))
			return defaultValue;
		return GetIcon(key);
	}
	
	public bool HasKey(string key){
		if(type == SaveType.SaveMemory)
			return memoryData.ContainsKey(key);
		
		return false;
	}
	
	public void DeleteKey(string key){
		if(type == SaveType.SaveMemory)
		{
			if(memoryData.ContainsKey(key))
				memoryData.Remove(key);
		}
		Debug.LogError("not implementet");
	}
	
	public void DeleteAll(){
		if(type == SaveType.SaveMemory)
		{
			memoryData.Clear();

		}
	}
	
	public void Save(){
		Debug.LogError("not implementet");
	}
	
	public string Dump(){
		string ret = string.Empty;
		if(type == SaveType.SaveMemory)
		{
				foreach(string key in memoryData.Keys){
					DataValue dataValue = memoryData[key];
					ret = ret + key + keyTypeSeperator + dataValue.type + keyValueSeperator + dataValue.value.ToString() + typedKeysSeperator;
				}
		}
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log (" dump = " + ret);	
		}
		return ret;
	}
	
	public bool Validate(string data){
		Debug.LogError("not implementet");
		return false;
	}
	
	public void Set(string data){
		// Set skips the empty piece after Dump's trailing separator, but any other malformed entry
		// stops parsing and leaves the earlier entries applied. Example: "hp.type.2=value=5-key-"
		// yields key "hp", type 2 (IntType) and text "5", which is stored as int 5.
		string [] entries = data.Split (new string[]{typedKeysSeperator} , System.StringSplitOptions.None);
		for(int a=0; a< entries.Length ; a++){
			if(entries[a] == string.Empty && a == entries.Length -1 )
				continue;
			string [] pair = new string[2];
			// IndexOf finds the first "=value=", so the value text may itself contain that
			// separator.
			int index = entries[a].IndexOf(keyValueSeperator);
			if(index == -1)
			{
				Debug.LogError("Profile : pair key is not correct : data is " + data);
				return;
			}
			pair[0] = entries[a].Substring (0, index);
			pair[1] = entries[a].Substring (index + keyValueSeperator.Length);
			if(pair.Length != 2){
				Debug.LogError("Profile : pair key is not correct : data is " + data);
				return;
			}
			string [] typedKey = pair[0].Split (new string[]{keyTypeSeperator} , System.StringSplitOptions.None);

			if(typedKey.Length != 2)
			{
				Debug.LogError("Profile : incorrect typed key "+ typedKey.ToString());
				return;
			}
			string key = typedKey[0];
			// int.Parse throws on non-numeric text, and a number outside DataType falls into the
			// else branch of SetValue, where it is logged and not stored.
			DataType dataType = (DataType)int.Parse (typedKey[1]);
			SetValue(key , dataType , pair[1]);
			
		}
	}

	public void Merge(string data){
		Debug.LogError("not implementet");
		return;
	}
	
	public object GetValue(string key , object defaultValue){
		if(type == SaveType.SaveMemory){
			if(memoryData.ContainsKey(key))
            {
				return memoryData[key].value;
            }
		}
		return defaultValue;
	}
	
	
	public object GetValue(string key){
		return GetValue(key,null);
	}
		
	/// <summary>
	/// Texture values are turned into text with utiles.getStringData before storing, but listeners
	/// receive the Texture2D that was passed in. After an existing key is handled, its stored type
	/// is overwritten with dataType.
	/// </summary>
	public void SetValue(string key , DataType dataType , object val){
		if(type == SaveType.SaveMemory){
            if(memoryData.ContainsKey(key))
			{
				if(dataType == DataType.TextureType){
					Texture2D texture = (Texture2D)val;
					string textureStringData =  utiles.getStringData(texture); 
					if(memoryData[key].value != textureStringData)
					{
						memoryData[key].value = textureStringData;
						dataChanged = true;
						NotifyListeners(key,val);
					}
				}else if(memoryData[key].value != val)
				{	
					memoryData[key].value = val;
					dataChanged = true;
					NotifyListeners(key,val);
				}
				memoryData[key].type = (int)dataType;
			}
			else
			{
				DataValue value = new DataValue();
				if(dataType == DataType.TextureType){
					Texture2D texture = (Texture2D)val;
					string textureStringData =  utiles.getStringData(texture); 
					
					value.value = textureStringData;
					value.type = (int)dataType;
				}else
				{
					value.value = val;
					value.type = (int)dataType;
				}
				memoryData[key] = value;
				dataChanged = true;
				NotifyListeners(key,val);
			}
		}
	}
	
	/// <summary>
	/// Converts the text according to dataType. IntType and FloatType go through int.Parse and
	/// float.Parse, and listeners get the parsed value. Unknow and SerializableObject are logged
	/// and nothing is stored.
	/// </summary>
	public void SetValue(string key , DataType dataType , string val){
		if(type == SaveType.SaveMemory){

            if (memoryData.ContainsKey(key))
			{
				if(dataType == DataType.StringType){
					if(memoryData[key].value != val)
					{
						memoryData[key].value = val;
						dataChanged = true;
						NotifyListeners(key,val);
					}
				}
				else if(dataType == DataType.IntType){
					if(memoryData[key].value != val)
					{
						memoryData[key].value = int.Parse(val);
						dataChanged = true;
						NotifyListeners(key,memoryData[key].value);
					}
				}

				else if(dataType == DataType.FloatType){
					if(memoryData[key].value != val)
					{
						memoryData[key].value = float.Parse(val);
						dataChanged = true;
						NotifyListeners(key,memoryData[key].value);
					}
				}else if(dataType == DataType.TextureType){
					if(memoryData[key].value != val)
					{
						memoryData[key].value = val;
						dataChanged = true;
						NotifyListeners(key,val);
					}
				}else
				{
					Debug.LogError("Profile : Unknow key type " + key + " " + type.ToString());
					return;
				}
				memoryData[key].type =(int)dataType;
			}
			else
			{
				DataValue value = new DataValue();
				if(dataType == DataType.StringType){
					value.value = val;
				}
				else if(dataType == DataType.IntType){
					value.value = int.Parse(val);
				}
				else if(dataType == DataType.FloatType){{
						value.value = float.Parse(val);
					}
				}else if(dataType == DataType.TextureType){
					value.value = val;
				}
				else
				{
					Debug.LogError("Profile : Unknow key type " + key + " " + type.ToString());
					return;
				}
				value.type = (int)dataType;
				memoryData[key] = value;
				dataChanged = true;
				NotifyListeners(key,value.value);
			}
		}
	}
	
	public class ValueChangeCallBack{
		public string key;
		public object sender;
		public object call;
		
		public ValueChangeCallBack (){

		}
		
		/// <summary>
		/// A GameObject sender with a string call gets SendMessage using call as the method name.
		/// In every other case call must be a CallBack delegate, which is invoked with the sender
		/// and the value.
		/// </summary>
		public void Call(object val)
		{

			bool senderIsGameObject = sender != null && sender.GetType () == typeof(GameObject);
			bool callIsString = call != null && (call.GetType () == typeof(string) && call.GetType () == typeof(string));
			if (senderIsGameObject && callIsString) {
				GameObject obj = (GameObject)sender;
				obj.SendMessage((string)call , val);
			}
			else{
				CallBack cl = (CallBack)call;
				cl(sender,val);
			}
		}
		
	}
	
	public class ValueChangeListeners{
		List <ValueChangeCallBack> listeners = new List<ValueChangeCallBack>();
		/// <summary>
		/// Lets a single ValueChangeCallBack be stored straight into the valueChangeListener
		/// dictionary by wrapping it in a one-element list.
		/// </summary>
		public static implicit operator ValueChangeListeners (ValueChangeCallBack call){
			return new ValueChangeListeners(call);
		}
		
		private ValueChangeListeners(ValueChangeCallBack callback){
			listeners.Clear();
			listeners.Add(callback);
		}
		
		public void Add(ValueChangeCallBack call){
			listeners.Add(call);
		}
		public void Remove(ValueChangeCallBack call){
			listeners.Remove(call);
		}
		public void Call(object val){
			for(int a=0 ;a<listeners.Count ;a++)
			{
				listeners[a].Call(val);
			}
		}
	}
	/// <summary>
	/// Replaces every listener on the key with this one, whereas AddValueChangeCallBack appends.
	/// </summary>
	public void SetValueChangeCallBack(string key , object sender , object call)
	{
		ValueChangeCallBack newListener = new ValueChangeCallBack();
		newListener.call = call;
		newListener.sender = sender;
		newListener.key = key;
		valueChangeListener[key] = newListener;
	}

	public void AddValueChangeCallBack(string key , CallBack call , object sender){
		ValueChangeCallBack newListener = new ValueChangeCallBack();
		newListener.call = call;
		newListener.sender = sender;
		newListener.key = key;
		if(!valueChangeListener.ContainsKey(key))
			valueChangeListener[key] = newListener;
		else
			valueChangeListener[key].Add(newListener);
	}
	
	/// <summary>
	/// Listeners run synchronously, in the order they were registered, inside the SetValue call
	/// that made the change.
	/// </summary>
	public void NotifyListeners(string key , object val)
	{
		if(valueChangeListener.ContainsKey(key)){
			object o = valueChangeListener[key];
			valueChangeListener[key].Call(val);
		}
	}
	
	/// <summary>
	/// type holds the DataType as its int value, which is the number Dump writes out.
	/// </summary>
	class DataValue{
		public object value;
		public int type;
		
	}
}
