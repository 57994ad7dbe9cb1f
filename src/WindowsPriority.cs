/// <summary>
/// WindowsPool makes a window current again after another one hides only when its priority is
/// above LowPriority.
/// </summary>
public enum WindowsPriority
{
    LowPriority,
    MiddlePriority,
    HighPriority
}
