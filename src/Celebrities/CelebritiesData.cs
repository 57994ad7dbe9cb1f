/*
 * Holds celebrity records and finds them by exact Id match. GetCelebrityData returns the first
 * match or null, and ContainsCelebrity returns whether any match exists. A record's Name gives its
 * serialized name while the UseName flag is set, which it is by default, and gives its Id
 * otherwise.
 */
using System.Collections.Generic;
using Core.Serialization;
using UnityEngine;

namespace Celebrities
{
	public class CelebritiesData
	{
		public List<CelebrityData> Celebrities = new List<CelebrityData>();

		public CelebrityData GetCelebrityData(string id)
		{
			for (int i = 0; i < Celebrities.Count; i++)
			{
				if (Celebrities[i].Id == id)
				{
					return Celebrities[i];
				}
			}
			return null;
		}

		public bool ContainsCelebrity(string id)
		{
			return Celebrities.Count > 0 && Celebrities.FindIndex((CelebrityData c) => c.Id == id) >= 0;
		}
	}

	public class CelebrityData
	{
		public string Id;

		[SerializeField]
		[SerializeProperty("Name")]
		private string _name;

		[SerializeIgnore]
		public string Name => _useName ? _name : Id;

		public string InfoUrl;

		public HumanType Type;

		public PurchaseSystem.ProductInfo Product;

		[SerializeField]
		[SerializeProperty("UseName")]
		private bool _useName = true;

		public bool PurchaseEnabled = true;

		public override string ToString()
		{
			return Id;
		}
	}
}
