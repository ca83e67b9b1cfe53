/*
 * A System.Timers timer that can carry one arbitrary object in Data.
 */
using System.Timers;

namespace Client
{
  public class RecorderTimer : Timer
  {
        public object Data { get; set; }
  }
}
