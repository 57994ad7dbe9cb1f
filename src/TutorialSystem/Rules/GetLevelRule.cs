/*
 * Rule that passes once the user's current level reaches RequiredLevel; for example, level 5 meets
 * a requirement of 5.
 */
namespace TutorialSystem.Rules
{
    public class GetLevelRule : BaseTutorialRule
    {
        public int RequiredLevel;

        public override bool Update()
        {
            return Game.Controller.User.Experience.CurrentLevel.Value >= RequiredLevel;
        }
    }
}
