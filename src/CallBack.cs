namespace Games
{
    /// <summary>
    /// A callback without arguments (timers, animation ends, button chains).
    /// </summary>
    public delegate void CallBack();

    /// <summary>
    /// A callback with one argument.
    /// </summary>
    public delegate void CallBack<T>(T arg);
}
