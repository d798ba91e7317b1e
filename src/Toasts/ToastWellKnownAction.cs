namespace GaldaBex.Toasts
{
    /// <summary>
    /// Actions that every toast has, whatever it shows.
    /// </summary>
    enum ToastWellKnownAction
    {
        Dismiss
    }
}
