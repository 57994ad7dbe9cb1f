using System;

namespace TutorialSystem
{
	/// <summary>
	/// Publishes a scene object in the game context under Key, so tutorial tasks can find it.
	/// </summary>
	[Serializable]
	public class TutorialContextElement
	{
		public string Key;

		public void Start(object owner)
		{
			if (Game.Controller == null || Game.Controller.Context == null)
			{
				Logger.Warning.Log("TutorialContextElement", "No game context to publish " + Key);
				return;
			}

			Game.Controller.Context.Set(Key, owner);
		}
	}
}
