using System;

namespace TalsaTix.DatabaseManager.Entities
{
    /// <summary>Gives the providers (DBProviderBase) the data manager they query through.</summary>
    public delegate DM DMDelegate();

    /// <summary>Logs an exception of a provider: the exception, the function and a message.</summary>
    public delegate void LogExceptionDelegate(Exception ex, string function, string message);

    /// <summary>As LogExceptionDelegate, and shows the message in a box owned by the given window.</summary>
    public delegate void LogExceptionDelegateWindow(Exception ex, string function, string message, System.Windows.Window owner);

    /// <summary>Sets the value (0-100) of the progress bar that ShowProgressBarDelegate opened.</summary>
    public delegate void SetProgressBarValueDelegate(int value);
}
