/*
 * Tutorial rule that listens on the global message bus while running and becomes ready on the
 * first ItemBoughtMessage, whatever it contains; nothing here resets the flag afterwards.
 */
using Core.Messaging;

namespace TutorialSystem.Rules
{
    public class BoughtAnyItemsRule : BaseTutorialRule, IHandleMessage<ItemBoughtMessage>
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

        public void Handle(object sender, ItemBoughtMessage message)
        {
            _isReady = true;
        }
    }
}
