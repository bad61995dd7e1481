using System;

namespace VirtualWaiter.Controls
{
    /// <summary>
    /// Raised before a position changes; handlers can set Canceled to stop the move.
    /// </summary>
    public class PositionChangingEventArgs : EventArgs
    {
        //
        // Summary:
        //     Gets or sets a value indicating whether the position changed is cancelled.
        //
        // Value:
        //     true if the position is canceled; otherwise, false.
        public bool Canceled { get; set; }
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
