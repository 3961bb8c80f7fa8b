/*
 * Flags that decide how MainForm closes: ConfirmExit asks the user first, Restart starts the
 * program again after closing.
 */
using System;

namespace PluginHost
{
    [Flags]
    internal enum Options
    {
        None = 0,
        ConfirmExit = 1,
        Restart = 2
    }
}
