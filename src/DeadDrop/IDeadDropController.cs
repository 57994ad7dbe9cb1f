using System.Collections.ObjectModel.Extensions;

namespace DeadDrop
{
    public interface IDeadDropController
    {
        IObservableReadonlyCollection<IDeadDropSuitCase> Cases { get; }

        /// <summary>
        /// The opened case whose rewards are not applied yet, or null.
        /// </summary>
        IDeadDropSuitCase CurrentCase { get; }

        bool OpenCase(IDeadDropSuitCase suitCase);

        void CloseCurrentCase();

        void AddSuitCases(int count, bool isPurchased = false);
    }
}
