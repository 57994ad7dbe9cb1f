/*
 * Tutorial rule satisfied while the user's employee count reaches the configured threshold.
 */
namespace TutorialSystem.Rules
{
    public class RequiredHiredEmploeeCount : BaseTutorialRule
    {
        public int RequiredEmploeeCount;

        public override bool Update()
        {
            // A threshold of zero or less passes immediately.
            return Game.Controller.User.Employees.Employees.Count >= RequiredEmploeeCount;
        }
    }

}
