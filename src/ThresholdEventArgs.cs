using System;

namespace GP
{
    /// <summary>
    /// How a level was passed; any of the three flags makes the pass a wipeout.
    /// </summary>
    public class ThresholdEventArgs : EventArgs
    {
        public bool IsCool { get; set; }
        public bool IsSingle { get; set; }
        public bool IsFast { get; set; }
    }
}
