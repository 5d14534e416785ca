namespace TaskEvent
{
    /// <summary>
    /// Told of every change of a task's model.
    /// </summary>
    public interface IBaseTaskObserver
    {
        void TaskStatusChanged(TaskModel newTaskModel);
    }
}
