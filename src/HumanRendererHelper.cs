/*
 * A copy of a human rig used for rendering. SetupTarget makes it mirror a HumanPresenter's
 * skeleton data, initial skin, skin color, suit, hand item and suit colors, plays the chosen
 * looping animation and steps it to that animation's end, so the pose is ready when the call
 * returns. OnEnable caches this object's components, so the object must have been enabled before
 * SetupTarget.
 */
using Spine.Unity;
using UnityEngine;

public class HumanRendererHelper : CameraRendererHelper
{
	[SerializeField]
	private HumanPresenter _target;

	private SkeletonAnimation _animation;

	private HumanSuitComponent _suitComp;

	private HumanSkinColorComponent _skinColorComp;

	private SuitColorController _suitColorCont;

	private void OnEnable()
	{
		_animation = GetComponentInChildren<SkeletonAnimation>();
		_suitComp = GetComponentInChildren<HumanSuitComponent>();
		_skinColorComp = GetComponentInChildren<HumanSkinColorComponent>();
		_suitColorCont = GetComponentInChildren<SuitColorController>();
	}

	public void SetupTarget(HumanPresenter human, string overrideSuit, string animationName = null)
	{
		_target = human;
		animationName = (animationName ?? "idle_front");
		SkeletonAnimation componentInChildren = _target.GetComponentInChildren<SkeletonAnimation>();
		// Skeleton data is swapped and reset only when it differs, so a human with the same rig
		// reuses the current one.
		if (_animation.skeletonDataAsset != componentInChildren.skeletonDataAsset)
		{
			_animation.skeletonDataAsset = componentInChildren.skeletonDataAsset;
			_animation.Reset();
		}
		_animation.Skeleton.SetSkin(componentInChildren.initialSkinName);
		_animation.Skeleton.SetToSetupPose();
		_animation.state.SetAnimation(0, animationName, loop: true);
		HumanSkinColorComponent componentInChildren2 = _target.GetComponentInChildren<HumanSkinColorComponent>();
		_skinColorComp.Sync(componentInChildren2);
		_skinColorComp.UpdateSkinColor();
		if (string.IsNullOrEmpty(overrideSuit))
		{
			// An empty suit falls back to the target's current suit.
			overrideSuit = human.Controller.Suit.Value;
		}
		_suitComp.ChangeSuit(overrideSuit, force: true);
		_suitComp.UpdateHandItem();
		SuitColorController componentInChildren3 = _target.GetComponentInChildren<SuitColorController>(includeInactive: true);
		_suitColorCont.Sync(componentInChildren3);
		_suitColorCont.RepaintAll();
		_animation.Update(_animation.state.GetCurrent(0).Animation.Duration);
		_animation.LateUpdate();
	}
}
