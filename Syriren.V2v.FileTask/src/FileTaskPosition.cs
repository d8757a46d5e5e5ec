namespace Syriren.V2v.FileTask
{
    /// <summary>
    /// Where the task page stands; the V2v page opens it at one of these and follows it through PositionChanged.
    /// MapDriveSetting is the V2v page's own drive mapping page, which it opens when the task page goes there.
    /// </summary>
    public enum FileTaskPosition
    {
        TaskHome,
        TaskView,
        TaskHistory,
        V2vLog,
        MapDriveSetting
    }

    /// <summary>
    /// The two views of AddTask: Basic gives every file the same receivers, Advanced picks them per file.
    /// </summary>
    public enum AddTaskView
    {
        Basic,
        Advanced
    }
}
