/*
 * Message payload holding the scene id passed to its constructor, exposed as SceneId.
 */
using UnityEngine;

public class TutorialSkipedMessage : Core.Messaging.MessageBase
{
    public TutorialSkipedMessage(string sceneId)
    {
        SceneId = sceneId;
    }

    public string SceneId { get; set; }
}
