/*
 * Shows an emoji from a named group over the target human, asks for it to be hidden after Delay,
 * and succeeds on the same tick. Stopping the task hides it again after 2 seconds.
 */
using UnityEngine;
using CoreEditor;

[System.Serializable]
[Category ("Human Behaviour")]
public class ShowEmojiiForAWhile : HumanTask
{
	public string EmojiName;
	public string EmojiGroup;
	public float Delay;

	public override Behaviour.NodeState Tick (float deltaTime)
	{
		if(_target == null)
			return SetState (Behaviour.NodeState.Failed);

        var info = new HumanEmotionInfo();

        info.GroupName = EmojiGroup;
        info.SpriteName = EmojiName;

        // Non-staff humans get the emoji on the right and on top. Staff get neither flag.
        info.OnTheRight = _target.Controller.Post.Value != HumanCharacteristic.Post.Staff;
        info.OnTheTop = _target.Controller.Post.Value != HumanCharacteristic.Post.Staff;

        var emotionComponent = _target.GetComponent<HumanEmotionComponent>();

        if(emotionComponent == null)
        {
            return SetState(Behaviour.NodeState.Failed);
        }

        emotionComponent.ShowEmotion(info, float.MaxValue);

        // The emotion is shown with float.MaxValue and then given HideEmotion(Delay), so Delay is
        // what bounds the display.
        emotionComponent.HideEmotion(Delay);

        return SetState (Behaviour.NodeState.Succeed);
	}

	protected override void OnStop ()
	{
        var child = _target.GetComponent<HumanEmotionComponent>();
		if(child != null)
			child.HideEmotion(2f);
	}
}
