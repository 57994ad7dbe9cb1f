/*
 * Behaviour tree nodes that show or hide an emoji bubble over a human. In OnInit, both nodes
 * resolve HumanName through the context as an IHuman, an IEmployee or a CustomerContext and keep
 * its presenter. ShowEmojiTask shows the emotion only while the city is in the interior view and
 * the human's animation is enabled. It then plays the Idea sound, and it hides the emotion after a
 * two-second delay when the node stops. HideEmojiTask hides it with a configurable delay. Both
 * succeed on their first tick. Reverse turns a show node into a hide node for the same human.
 */
using Behaviour;
using System;
using UnityEngine;

namespace Behaviour
{
    public static class BehavoirTreeExtentions
    {
        /// <summary>
        /// The resulting hide node uses a zero delay.
        /// </summary>
        public static TreeNode Reverse(this ShowEmojiTask task)
        {
            return new HideEmojiTask(task.HumanName);
        }
    }
}

[Serializable]
[CoreEditor.Category("Emoji")]
public class HideEmojiTask : TreeNode
{
    public string HumanName;
    /// <summary>
    /// Passed as the delay to HideEmotion.
    /// </summary>
    public float HideWithDelay;

    [NonSerialized] private HumanPresenter _target;

    public HideEmojiTask() { }

    public HideEmojiTask(string humanName)
    {
        HumanName = humanName;
        HideWithDelay = 0;
    }

    public HideEmojiTask(string humanName, float hideWithDelay)
    {
        HumanName = humanName;
        HideWithDelay = hideWithDelay;
    }

    protected override void OnInit()
    {
        base.OnInit();
        var human = Context.Evaluate(HumanName);

        // Checked in order IHuman, IEmployee, CustomerContext; a value that is none of them leaves
        // _target null.
        if (human is IHuman)
            _target = (human as IHuman).GetPresenter();
        else if (human is IEmployee)
            _target = (human as IEmployee).Human.GetPresenter();
        else
            _target = (human as CustomerContext)?.Human.GetPresenter();
    }

    public override NodeState Tick(float deltaTime)
    {
        // Succeeds in a single tick whether or not the component exists.
        var humanEmotionComponent = _target.GetComponent<HumanEmotionComponent>();
        if (humanEmotionComponent != null)
            humanEmotionComponent.HideEmotion(HideWithDelay);

        return SetState(NodeState.Succeed);
    }
}

[Serializable]
[CoreEditor.Category("Emoji")]
public class ShowEmojiTask : TreeNode
{
    public string HumanName;
    public string EmojiName;
    public string EmojiGroup;

    /// <summary>
    /// When set, this sprite is passed to ShowEmotion along with the group and sprite names.
    /// </summary>
    [NonSerialized] public Sprite DemandSprite;
    [NonSerialized] private HumanPresenter _target;

    public ShowEmojiTask() { }

    public ShowEmojiTask(string humanName, string emojiName, string emojiGroup)
    {
        HumanName = humanName;
        EmojiGroup = emojiGroup;
        EmojiName = emojiName;
    }

    public ShowEmojiTask(string humanName, string emojiName, string emojiGroup, Sprite demandSprite)
    {
        HumanName = humanName;
        EmojiGroup = emojiGroup;
        EmojiName = emojiName;
        DemandSprite = demandSprite;
    }

    protected override void OnInit()
    {
        base.OnInit();
        var human = Context.Evaluate(HumanName);

        if (human is IHuman)
            _target = (human as IHuman).GetPresenter();
        else if (human is IEmployee)
            _target = (human as IEmployee).Human.GetPresenter();
        else
            _target = (human as CustomerContext)?.Human.GetPresenter();
    }

    public override NodeState Tick(float deltaTime)
    {
        if (IsHumanVisible())
        {
            var info = new HumanEmotionInfo();
            info.GroupName = EmojiGroup;
            info.SpriteName = EmojiName;
            // Staff get the bubble on the left and bottom; every other post gets it on the right
            // and top.
            info.OnTheRight = _target.Controller.Post.Value != HumanCharacteristic.Post.Staff;
            info.OnTheTop = _target.Controller.Post.Value != HumanCharacteristic.Post.Staff;

            var humanEmotionComponent = _target.GetComponent<HumanEmotionComponent>();
            if (humanEmotionComponent != null)
            {
                if (DemandSprite == null)
                    humanEmotionComponent.ShowEmotion(info, float.MaxValue);
                else
                    humanEmotionComponent.ShowEmotion(info, DemandSprite, float.MaxValue);

                MonoSingleton<ViewController>.Instance.AudioManager.SoundChannel.Play("Idea", false);
            }
        }

        // Succeeds even when the human is not visible, so the emoji is skipped rather than waited
        // for.
        return SetState(NodeState.Succeed);
    }

    private bool IsHumanVisible()
    {
        return Game.Controller.City.Look.Value == LocationStates.Interrior 
               && _target.AnimationComponent.AnimationEnabled;
    }

    protected override void OnStop()
    {
        var humanEmotionComponent = _target.GetComponent<HumanEmotionComponent>();
        if (humanEmotionComponent != null)
            humanEmotionComponent.HideEmotion(2);
    }
}
