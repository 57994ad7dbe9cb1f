/*
 * Shows the mentor with localized text and a tutorial name, both evaluated from the context. It
 * then either waits Time seconds or, when Time is zero or less, waits for a click on the mentor.
 * An empty MentorTextKey leaves the node failed.
 */
using System;
using Behaviour;
using Core.Data;

/// <summary>
/// Показывает наставника
/// </summary>
[Serializable]
[CoreEditor.Category("Hints")]
public class ShowMentor : TreeNode
{
	#region Public properties

	public float Time;
	public string MentorTextKey;
	public string TutorialName;

	public bool IsShowBackground = true;

	public bool 	HideOnFinish;
	
	#endregion
	
	#region Private fields

	private 			float 				_currTime;
	
	[NonSerialized]
	private 			MentorController 	_mentorController;

	#endregion
	
	public ShowMentor()
	{
		_currTime = 0f;
	}
	
	#region Overrides

	protected override void OnStart()
	{
		_currTime = 0f;
		SetState(NodeState.Failed);
		
		if (string.IsNullOrEmpty(MentorTextKey))
		{
			return;
		}
		// A click callback is attached only for untimed mentors, so a timed mentor ends through
		// Tick alone.
		UIButtonCommand.OnClickedHandler callback = null;
		if (Time <= 0f)
		{
			callback = Mentor_OnClick;
		}
		
		_mentorController = MentorController.Current;
		
		var localizedString = Context.Evaluate<string>(MentorTextKey);
		var tutorialName = Context.Evaluate<string>(TutorialName);
		_mentorController.ShowMentor(tutorialName, localizedString, callback, IsShowBackground);
		
		SetState(NodeState.Running);
	}

	public override NodeState Tick(float dt)
	{
		// Time counts only while running: with Time 1.5 and ticks of 0.5, the third tick reaches
		// 1.5 and is not greater, so the fourth (2.0) ends the node.
		if (Time > 0f && State == NodeState.Running)
		{
			_currTime += dt;
			
			if (_currTime > Time)
			{
				if (HideOnFinish)
				{
					_mentorController.HideMentor();
					Context.Set(typeof(MentorController).ToString(), null);
				}
				return SetState(NodeState.Succeed);
			}
		}
		return State;
	}

	#endregion
	
	#region Input events

	/// <summary>
	/// A click hides the mentor regardless of HideOnFinish, then succeeds.
	/// </summary>
	private void Mentor_OnClick(ViewPresenter button)
	{
		_mentorController.HideMentor();
		SetState(NodeState.Succeed);
	}

	#endregion
	
}
