/*
 * Extends the controller and static-data contracts with an observable list of quest states and a
 * live count of succeeded quests.
 */
using System.Collections.ObjectModel.Extensions;

namespace QuestsSystem
{
    public interface IQuestsController : IController<UserQuestsState, QuestsStaticData>, IDataOwner<QuestsStaticData>
    {
        IObservableReadonlyCollection<IQuestState> States { get; }

        IReadOnlyProperty<int> SucceedQuestsCount { get; }
    }
}
