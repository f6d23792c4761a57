/*
 * Wraps PlayerPrefs so that integers are stored as strings under a derived key, while strings pass
 * through under their own key. Each write saves at once. An integer key becomes the key's hash
 * code followed by the key itself. The value becomes "hash$value", and reading parses the part
 * after '$'.
 */
using UnityEngine;

public static class KTPlayerPrefs 
{
	public static void SetInt(string key, int val)
	{
		PlayerPrefs.SetString(GetKey(key), GetValue(val));
		PlayerPrefs.Save();
	}
	
	public static int GetInt(string key)
	{
		return GetActualValue(key);
	}
	
	public static void SetString(string key, string val)
	{
		PlayerPrefs.SetString(key, val);
		PlayerPrefs.Save();
	}
	
	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(key);
	}
	
	public static void Reset()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}
	
	private static int GetActualValue(string key)
	{
		string receivedVal = PlayerPrefs.GetString(GetKey(key));
		// Missing key, no '$' or unparsable text all read as 0.
		if(receivedVal != null && receivedVal != string.Empty)
		{
			string[] components = receivedVal.Split('$');
			if(components.Length > 1)
			{
				string finalVal = components[1];
				int retVal = 0;
				int.TryParse(finalVal, out retVal);
				return retVal;
			}
			else
			{
				return 0;
			}
		}
		else
		{
			return 0;
		}
	}
	
	private static string GetKey(string key)
	{
		string retVal = string.Empty;
		retVal += (key.GetHashCode().ToString() + key);
		return retVal;
	}
	
	private static string GetValue(int val)
	{
		string retVal = string.Empty;
		// Int32 hash equals the value, so 7 is stored as "7$7" and -3 as "-3$-3".
		retVal += (val.GetHashCode().ToString() + "$" + val);
		return retVal;
	}
}
