/// <summary>
/// Reinitialises the user's quests from serialized strings held in the context, and can first save
/// the current quest state and data into the context. The save happens only when both write keys
/// are non-empty. After that, the read keys are evaluated, deserialized and passed to the quest
/// system's Init.
/// </summary>
[System.Serializable]
[CoreEditor.Category("GameActions/Quests")]
public class SetupQuestsState : Behaviour.TreeNode
{
    public string ReadStateKey;
    public string ReadDataKey;

    public string WriteStateKey;
    public string WriteDataKey;

    protected override void OnStart()
    {
        var serializer = Core.Serialization.Serialization.Serializer;
        // Saving runs before loading, so if the write keys equal the read keys, the quests reload
        // from the snapshot just saved.
        if (!string.IsNullOrEmpty(WriteStateKey) && !string.IsNullOrEmpty(WriteDataKey))
        {
            var state = Game.Controller.User.Quests.GetState();
            string stateStr = serializer.SerializeToString(state);

            Context.Set(WriteStateKey, stateStr);

            var data = Game.Controller.User.Quests.GetData();
            string dataStr = serializer.SerializeToString(data);

            Context.Set(WriteDataKey, dataStr);
        }

        string stringToState = Context.Evaluate<string>(ReadStateKey);
        string stringToData = Context.Evaluate<string>(ReadDataKey);

        var questsState = serializer.DeSerializeFromString<QuestsSystem.UserQuestsState>(stringToState);
        var questsData = serializer.DeSerializeFromString<QuestsSystem.QuestsStaticData>(stringToData);

        Game.Controller.User.Quests.Init(questsState, questsData);
        SetState(Behaviour.NodeState.Succeed);
    }

    public override Behaviour.NodeState Tick(float deltaTime)
    {
        return State;
    }

    public class QuestsState
    {
    }
}
