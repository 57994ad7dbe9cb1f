namespace QuestsSystem
{
    /// <summary>
    /// A quest condition: the same type holds the target, the progress made and each change.
    /// </summary>
    public interface IQuestConditionParameter<T>
    {
        int ProgressAbsolute { get; }

        float GetProgressRelativeTo(T target);

        T Clone(bool emptyProgress);

        void Update(T delta);

        string FormatDescription(string descrFormat);
    }
}
