/*
 * Tutorial rule that listens for staff changes on the global message bus between OnStart and
 * OnStop, and becomes ready when a sell-house building adds or replaces staff with an employee of
 * Celebrity recognition.
 */
using System.Linq;
using System.Collections.Specialized;
using Core.Messaging;

namespace TutorialSystem.Rules
{
    public class AssignedCelebrityToShopRule : BaseTutorialRule, IHandleMessage<StaffChangedMessage>
    {
        private bool _isReady;

        protected override void OnStart()
        {
            Messaging.GlobalMessageBus.Subscribe(this);
        }

        public override bool Update()
        {
            return _isReady;
        }

        protected override void OnStop()
        {
            Messaging.GlobalMessageBus.Unsubscribe(this);
        }

        public void Handle(object sender, StaffChangedMessage message)
        {
            var building = sender as IBuildingController;
            if (building == null)
            {
                return;
            }
            
            if (!(building.Behaviour is ISellHouseBehaviour))
            {
                return;
            }

            if (message.EventArgs.Action != NotifyCollectionChangedAction.Add
                && message.EventArgs.Action != NotifyCollectionChangedAction.Replace)
            {
                return;
            }
            
            // The flag is overwritten on each qualifying message, so a later add or replace with
            // no celebrity among NewItems sets it back to false.
            _isReady = message.EventArgs.NewItems.Cast<IEmployee>().Any(e => e.Human.Type.Recognition == HumanCharacteristic.Recognition.Celebrity);
        }
    }
}
