/*
 * Tutorial rule satisfied once a ReconStartedMessage arrives on the global bus, which it listens
 * to from start until stop.
 */
using Core.Messaging;
using UnityEngine;
using TutorialSystem.Rules;

public class ReconStartedRule : BaseTutorialRule, IHandleMessage<ReconStartedMessage>
{
    bool _isReady;
    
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

    public void Handle(object sender, ReconStartedMessage message)
    {
        // The flag is never reset, so Update keeps returning true after the first message.
        _isReady = true;
        Messaging.GlobalMessageBus.Unsubscribe(this);
    }
}
