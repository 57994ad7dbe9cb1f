/*
 * Tutorial rule that passes only when every name in Scenes is among the passed scenes of the
 * TutorialManager read from Context at start; an empty list passes.
 */
using System.Collections.Generic;
using Behaviour;

namespace TutorialSystem.Rules
{
	public class PassedSceneTutorRule: BaseTutorialRule 
	{
		public List<string> Scenes;

		private TutorialManager _tutorManager;
		
		protected override void OnStart ()
		{
			_tutorManager = Context.Evaluate<TutorialManager>("TutorialManager");
		}
		
		public override bool Update ()
		{
			for (int i = 0; i < Scenes.Count; i++) 
			{
				if (!_tutorManager.PassedScenes.Contains(Scenes[i]))
				{
					return false;
				}
			}
			return true;
		}
	}
}
