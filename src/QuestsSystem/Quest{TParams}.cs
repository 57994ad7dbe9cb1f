using System;
using DependecyInjection;
using RewardSystem;

namespace QuestsSystem
{
    /// <summary>
    /// Represents quest's state (current progress, etc.)
    /// <typeparam name="TParams">Type of "quest condition", which contains all quest progress information</typeparam>
    /// </summary>
    public sealed class Quest<TParams> : Quest where TParams : class, IQuestConditionParameter<TParams>
    {
        /// <summary>
        /// Reference for quest prototype series quest condition parameters collection
        /// </summary>
        protected readonly TParams Target;

        /// <summary>
        /// Reference to the current progress
        /// </summary>
        protected TParams Current;

        /// <summary>
        /// The events processor
        /// </summary>
        private readonly ParameterEventsProcessor<TParams> _eventProcessor;

        /// <summary>
        /// Initializes a new instance of the <see cref="Quest{TParams}"/> class.
        /// </summary>
        /// <param name="userState">The user quest state data.</param>
        public Quest(UserQuestState<TParams> userState) : base(userState)
        {
            // Target comes from the saved state; the constructor reads it without a null check, so
            // a state without a Target cannot be turned into a quest.
            Target = userState.Target;
            Current = userState.Current;

            // A quest with no saved progress starts from Target.Clone(true). The clone is written
            // back into userState, so saving later stores the same object this quest updates.
            if (Current == null)
            {
                Current = Target.Clone(true);
                userState.Current = Current;
            }
            
            // Setup events processing
            _eventProcessor = QuestManager.EventProcessorFactory.Create<TParams>();
            // Subscription starts in the constructor, so every change raised by the processor from
            // here on reaches Update.
            StartEventProcessing();
        }

        /// <summary>
        /// Gets target quest progress value
        /// </summary>
        public override int TargetProgress => Target.ProgressAbsolute;

        /// <summary>
        /// Gets a value indicating whether this <see cref="Quest{TParams}"/> is completed.
        /// </summary>
        private bool IsCompleted => CurrentProgress.Value >= TargetProgress;

        #region Overriden virtual methods, inherited from <see cref="Quest"/> class

        protected override ParameterEventsProcessor EventsProcessor => _eventProcessor;

        /// <summary>
        /// With no Current, progress reads as 0 rather than throwing.
        /// </summary>
        protected override float CalculatedProgressValue => Current != null ? Current.GetProgressRelativeTo(Target) : 0;

        protected override int CurrentProgressValue => Current != null ? Current.ProgressAbsolute : 0;

        /// <summary>
        /// Updates current quest state
        /// </summary>
        public void Update(TParams parameters)
        {
            // Complete runs only on the step from not completed to completed. Example: target 10;
            // an update from 9 to 12 completes the quest, and a later update from 12 to 13 does
            // not complete it again.
            var prevCompleted = IsCompleted;

            Current.Update(parameters);
            
            UpdateProperties();

            if (!prevCompleted && IsCompleted)
            {
                Complete();
            }
        }

        /// <summary>
        /// The base part runs first, then this quest subscribes its own Update; StopEventProcessing
        /// undoes the same steps.
        /// </summary>
        protected override void StartEventProcessing()
        {
            base.StartEventProcessing();
            
            // Subscribing on events processor events
            SubscriveEventProcessor();
        }

        protected override void StopEventProcessing()
        {
            base.StopEventProcessing();

            // Unsubscribing from events processor events
            UnsubscriveEventProcessor();
        }

        #endregion

        private void SubscriveEventProcessor()
        {
            _eventProcessor.OnChanged += Update;
        }

        private void UnsubscriveEventProcessor()
        {
            _eventProcessor.OnChanged -= Update;
        }
    }
}
