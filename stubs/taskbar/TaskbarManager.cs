// Stand-in for the Windows shell's taskbar progress (Microsoft.WindowsAPICodePack.Taskbar), which no
// package serves here: the transfer dialog's calls, doing nothing. ScaleManager compiles this file in.
namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public enum TaskbarProgressBarState
    {
        NoProgress = 0,
        Indeterminate = 1,
        Normal = 2,
        Error = 4,
        Paused = 8,
    }

    public class TaskbarManager
    {
        static readonly TaskbarManager m_instance = new TaskbarManager();

        public static TaskbarManager Instance
        {
            get { return m_instance; }
        }

        public void SetProgressValue(int currentValue, int maximumValue)
        {
        }

        public void SetProgressState(TaskbarProgressBarState state)
        {
        }
    }
}
