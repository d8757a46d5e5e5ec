using Syriren.Domain.V2v2;

namespace Syriren.V2v.FileTask
{
    /// <summary>
    /// A send task's state as the engine reports it (GetTaskState, OnTaskStatusChanged, ControlTaskArg.NewState),
    /// by the names the task list switches on. A task that runs (working), waits inside its run (idle) or is paused
    /// can be paused, resumed or stopped, not deleted; a scheduled one (prioritizing) or a finished one can be deleted.
    /// The engine has no preempted state: the list logs it as a wrong state.
    /// </summary>
    public static class V2vTaskState
    {
        public const ushort working = SEND_TASK_STATUS.SEND_TASK_STATUS_START;
        public const ushort paused = SEND_TASK_STATUS.SEND_TASK_STATUS_PAUSED;
        public const ushort idle = SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING;
        public const ushort prioritizing = SEND_TASK_STATUS.SEND_TASK_STATUS_SCHEDULEING;
        public const ushort nonExistsOrDone = SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED;
        public const ushort prempted = SEND_TASK_STATUS.SEND_TASK_STATUS_NOT_EXISTED;
    }

    /// <summary>The engines' success code, by the names the task pages compare results with.</summary>
    public static class Code
    {
        public static class Enm
        {
            public const uint NoError = ERROR.None;
        }
    }

    public enum CallStatus : uint
    {
        Success = ERROR.None
    }
}
