/*
 * A notification carries a sender and an optional Hashtable of data; both are set only in the
 * constructor.
 */
using System.Collections;

namespace NotificationScripts
{
    public class Notification
    {
        public Notification(object sender, Hashtable data = null)
        {
            Sender = sender;
            Data = data;
        }

        public object Sender { get; private set; }

        public Hashtable Data { get; private set; }
    }
}
