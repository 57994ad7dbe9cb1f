/*
 * Gathers the settings of each component on the same GameObject that implements ISettingComponent
 * into one dictionary keyed by the component's reported name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingCollector : MonoBehaviour
{
	public Dictionary<string, System.Object> CollectSettings ()
	{
		Dictionary<string, System.Object> collected = new Dictionary<string, object>();
		MonoBehaviour[] mono = gameObject.GetComponents<MonoBehaviour>();
		
		for (int i=0; i<mono.Length; i++) 
		{
			ISettingComponent registry = mono[i] as ISettingComponent;
			
			if(registry != null)
			{
				// Dictionary.Add throws ArgumentException if two components report the same name.
				collected.Add(registry.GetComponentName(), registry.CollectSettings());
			}
		}

		return collected;
	}
	
	private void PrintData(string name, Dictionary<string, System.Object> data)
	{
		// Builds text of the form name: { key : { a : 1, },  }.
		string dataString = name + ": { ";
		
		foreach (KeyValuePair<string, System.Object> obj  in data)
		{
			dataString += obj.Key + " : { ";
			
			// Each value must be a Dictionary<object, object>, or this cast throws
			// InvalidCastException.
			Dictionary<object, object> pair = (Dictionary<object, object>)obj.Value;
			
			List<object> keys = new List<object>(pair.Keys);
			
			foreach (object item in keys) 
			{
				dataString += (item + " : " + pair[item] + ", ");
			}
			
			dataString += (" }, ");
		}
		
		dataString += "}";
	}
}
