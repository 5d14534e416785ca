namespace TaskEvent
{
    /// <summary>
    /// The kind of a task; its name makes the row prefab's name ("SysaVo" + type + "TaskCell"), so
    /// "Permanet" keeps its spelling.
    /// </summary>
    public enum TaskType
    {
        Daily,
        DailyTimeLimit,
        Permanet,
    }
}
