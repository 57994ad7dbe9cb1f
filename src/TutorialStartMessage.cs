/*
 * Message payload exposing FirstBlockId as a public field rather than a property, set from the
 * constructor's id.
 */
using UnityEngine;


public class TutorialStartMessage : Core.Messaging.MessageBase
{
	public TutorialStartMessage(string id)
	{
		FirstBlockId = id;
	}

	public string FirstBlockId;
}
