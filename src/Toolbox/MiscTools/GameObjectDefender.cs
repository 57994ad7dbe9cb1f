/*
 * Marks its GameObject to survive scene loads, but only when Awake runs in play mode.
 */
namespace Toolbox.MiscTools
{
	using UnityEngine;

	public class GameObjectDefender : MonoBehaviour
	{
		private void Awake()
		{
			if (Application.isPlaying) 
			{
				DontDestroyOnLoad(gameObject);
			}
		}
	}
}
