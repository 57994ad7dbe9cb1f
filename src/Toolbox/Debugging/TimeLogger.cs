/*
 * Each LogTime call, including those from Start and Stop, writes one Logger.Info line of the form
 * "[target] message". A null target or message leaves that part of the line empty.
 */
namespace Toolbox.Debugging
{
    using UnityEngine;

    public class TimeLogger
    {
        private readonly object _target;

        public TimeLogger(object target = null, bool silent = false)
        {
            _target = target;
        }

        public void Start()
        {
            LogTime(null, true);
        }

        public void Stop()
        {
            LogTime(null, true, false);
            PurgeMessages();
        }

        public void PurgeMessages()
        {
        }

        public void LogTime(string message = null, bool reset = true, bool startAgain = true)
        {
            Logger.Info.Log(_target, message);
        }

        public override string ToString()
        {
            return GetType().Name + "_" + GetHashCode();
        }
    }
}
