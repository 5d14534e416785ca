namespace TaskEvent
{
    /// <summary>
    /// Where a task stands: goal not met, met and waiting to be collected, collected. A new
    /// TaskModel is uncomplete.
    /// </summary>
    public enum TaskCompleteStatu
    {
        uncomplete,
        unreceived,
        received,
    }
}
