// Stand-in for Crittercism crash reporting: records the user name, breadcrumbs and handled exceptions; nothing is sent.
using System;
using System.Collections.Generic;

namespace TPLib
{
    public static class Crittercism
    {
        public static readonly List<string> Breadcrumbs = new List<string>();
        public static readonly List<Exception> HandledExceptions = new List<Exception>();

        public static string Username { get; private set; }

        public static void SetUsername(string username)
        {
            Username = username;
        }

        public static void LeaveBreadcrumb(string breadcrumb)
        {
            Breadcrumbs.Add(breadcrumb);
        }

        public static void LogHandledException(Exception exception)
        {
            HandledExceptions.Add(exception);
        }
    }
}
