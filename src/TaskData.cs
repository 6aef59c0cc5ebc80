using System.Collections.Generic;

/// <summary>
/// A level's goals in the order they are shown (TaskController.GetTermTaskNumber reads them by
/// position) and its terms.
/// </summary>
public class TaskData
{
    public Dictionary<TaskType, int> Tasks = new Dictionary<TaskType, int>();
    public TermsData Terms = new TermsData();

    public bool HasTaskItem(TaskType type)
    {
        return Tasks.ContainsKey(type);
    }

    /// <summary>
    /// A copy whose goal counts can be counted down without touching these: same goals in the same
    /// order, the same Terms.
    /// </summary>
    public TaskData CloneTaskItems()
    {
        TaskData clone = new TaskData();
        foreach (KeyValuePair<TaskType, int> task in Tasks)
        {
            clone.Tasks.Add(task.Key, task.Value);
        }
        clone.Terms = Terms;
        return clone;
    }
}

/// <summary>
/// Moves of the level, the snail limit (0 = none) and the score of each star.
/// </summary>
public class TermsData
{
    public int Moves;
    public int MaxSnails;
    public int Bronze;
    public int Silver;
    public int Gold;
}
