namespace TaskEvent
{
    /// <summary>
    /// Told while a task waits to be collected.
    /// </summary>
    public interface ITaskComplete
    {
        void TaskComplete(TaskChangedModel changedModel);
    }
}
