/*
 * Tutorial progress: keys of passed persistent tasks and scenes plus IDs of skipped blocks, each a
 * string list that starts empty.
 */
using System.Collections.Generic;

public class TutorialState
{
    public List<string> PassedPersistantTasks = new List<string>();
    public List<string> PassedScenes          = new List<string>();
    public List<string> SkipedBlocks          = new List<string>();
} 
