/*
 * A System.Timers timer that also carries an arbitrary Data object.
 */
using System.Timers;

namespace Client
{
    public class RecorderTimer : Timer
    {
        public object Data { get; set; }
    }
}
