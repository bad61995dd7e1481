using System;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Raised after a position has changed, so it carries no cancel flag.
    /// </summary>
    public class PositionChangedEventArgs : EventArgs
    {
        //
        // Summary:
        //     Gets or sets the new position.
        //
        // Value:
        //     The new position.
        public int NewPosition { get; set; }
        //
        // Summary:
        //     Gets or sets the old position.
        //
        // Value:
        //     The old position.
        public int OldPosition { get; set; }
    }
}
