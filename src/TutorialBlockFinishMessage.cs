/*
 * Message payload carrying the id string given to the constructor, exposed as Id.
 */
using UnityEngine;


public class TutorialBlockFinishMessage : Core.Messaging.MessageBase
{
	public TutorialBlockFinishMessage (string id)
	{
		Id = id;
	}

	public string Id { get; set; }
}
