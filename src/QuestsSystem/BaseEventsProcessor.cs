/*
 * Connects a quest parameter processor to the global message bus. StartProcessing subscribes for
 * TMessage and StopProcessing unsubscribes. Each delivered message reaches the subclass's
 * protected Handle through the explicit interface method, so subclasses implement only Handle.
 */
using Core.Messaging;

namespace QuestsSystem
{
	public abstract class BaseEventsProcessor<TMessage, TParameter> : ParameterEventsProcessor<TParameter> , IHandleMessage<TMessage>
		where TParameter : IQuestConditionParameter<TParameter>
	{
		protected abstract void Handle(object sender, TMessage message);
		
		void IHandleMessage<TMessage>.Handle(object sender, TMessage message)
		{
			Handle(sender, message);
		}
				
		public override void StartProcessing()
		{
			Messaging.GlobalMessageBus.Subscribe<TMessage>(this);
		}
		
		public override void StopProcessing()
		{
			Messaging.GlobalMessageBus.Unsubscribe<TMessage>(this);
		}
	}
}
