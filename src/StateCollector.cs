/*
 * Collects the runtime state of each component on the same GameObject that implements
 * IStateSerializableComponent. Each one writes into its own fresh dictionary, stored under the
 * component's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StateCollector : MonoBehaviour
{
	public Dictionary<string, System.Object> GetStates ()
	{
		Dictionary<string, System.Object> states = new Dictionary<string, object>();
		IStateSerializableComponent[] serializable = gameObject.GetComponents<IStateSerializableComponent>();
		foreach (var item in serializable)
		{
			if(item!=null)
			{
				Dictionary<string, System.Object> state = new Dictionary<string, object>();
				item.Write(state);
				// Dictionary.Add throws ArgumentException when two components return the same
				// name.
				states.Add(item.GetComponentName(), state);
			}
		}
		return states;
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
