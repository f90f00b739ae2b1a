/*
 * Holds one display segment as a segment pin, a common pin and an on state; the parameterized
 * constructor defaults the state to on.
 */
using UniversalConnect;
using UniversalConnect.CommunicationFrames;

namespace UniversalConnect.StdCommands
{
    public class Segment
    {
        public int CommonPin { get; set; }
        public int SegmentPin { get; set; }

        public bool IsOn { get; set; }

        public Segment() { }

        public Segment(int segmentPin, int commonPin, bool on = true)
        {
            SegmentPin = segmentPin;
            CommonPin = commonPin;
            IsOn = on;
        }
    }
}
