namespace QuestsSystem
{
    /// <summary>
    /// Lets a prototype open unless it depends on the user and the user cannot play its series.
    /// </summary>
    public class QuestPrototypesValidator : IQuestPrototypeValidator
    {
        private readonly IUserController _user;

        public QuestPrototypesValidator(IUserController user)
        {
            _user = user;
        }

        public bool IsValid(QuestPrototype prototype, int seriesIndex)
        {
            var dependable = prototype as IUserDependableQuestPrototype;
            return dependable == null || dependable.IsValidForUser(_user, seriesIndex);
        }
    }
}
