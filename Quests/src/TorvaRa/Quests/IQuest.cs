namespace TorvaRa.Quests
{
    /// <summary>
    /// A quest that QuestSystem keeps: told when it starts, ends and is loaded again.
    /// </summary>
    public interface IQuest
    {
        bool IsComplete { get; }

        void OnStartQuest();
        void OnEndQuest(bool wasCompleted);
        void OnQuestLoaded();
    }
}
