using System;
using Core.Serialization;
using UnityEngine;

namespace Behaviour
{
	/// <summary>
	/// Reads a behaviour tree from its JSON text asset.
	/// </summary>
	[Serializable]
	public class BehaviourTreeLoader
	{
		public TextAsset Data;

		public BehaviourTree Load()
		{
			return Serialization.Serializer.DeSerializeFromString<BehaviourTree>(Data.text);
		}
	}
}
