/*
 * Routes messages to Unity's console through three channels, Info, Warning and Error. Each channel
 * is a LoggerImpl holding a plain delegate and a delegate that takes a context object. Every
 * message a channel writes also goes to Console.WriteLine and to a Crittercism breadcrumb while
 * BreadcrumbsEnabled is true. Error additionally reports each message as a handled
 * DrasaVoLogicException. Channels can be switched off one at a time, or all at once through
 * LoggingEnabled.
 */
using System;
using TPLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Logger
{
    private const string MessageFormat = "[{0}] {1}";

    /// <summary>
    /// Checked on every logged message; false stops both the console line and the breadcrumb.
    /// </summary>
    public static bool BreadcrumbsEnabled = true;

    public static readonly LoggerImpl Info = new LoggerImpl(Debug.Log, Debug.Log);
    public static readonly LoggerImpl Warning = new LoggerImpl(Debug.LogWarning, Debug.LogWarning);
    /// <summary>
    /// Error also reports every message to Crittercism as a handled DrasaVoLogicException.
    /// </summary>
    public static readonly LoggerImpl Error = new LoggerImpl(UnityErrorLog, UnityErrorLogSender);

    public static bool LoggingEnabled
    {
        // True if any channel is on. Setting it writes the same value to all three channels.
        get { return Info.Enabled || Warning.Enabled || Error.Enabled; }
        set
        {
            Info.Enabled = Warning.Enabled = Error.Enabled = value;
        }
    }

    public static void SetUserId(string id)
    {
        Crittercism.SetUsername(id);
    }

    /// <summary>
    /// When Error is enabled, Crittercism receives two reports: a DrasaVoLogicException carrying
    /// e.ToString(), then e itself. The second report is sent even when Error is disabled.
    /// </summary>
    public static void LogException(Exception e)
    {
        Error.Log(e.ToString());
        Crittercism.LogHandledException(e);
    }

    private static string GetTypeWithoutNamespace(object sender)
    {
        // A null sender produces an empty prefix, so the line reads "[] message".
        if (sender == null)
        {
            return string.Empty;
        }
        return sender.ToString();
    }

    private static void LogBreadcrubmb(string crumb)
    {
        if (BreadcrumbsEnabled == false)
        {
            return;
        }

        Console.WriteLine(crumb);

        Crittercism.LeaveBreadcrumb(crumb);
    }

    private static void UnityErrorLog(string message)
    {
        Debug.LogError(message);
        Crittercism.LogHandledException(new DrasaVoLogicException(message));
    }

    /// <summary>
    /// The sender becomes Debug.LogError's context object only when it is a UnityEngine.Object;
    /// otherwise null is passed.
    /// </summary>
    private static void UnityErrorLogSender(string message, object sender)
    {
        Debug.LogError(message, sender as Object);
        Crittercism.LogHandledException(new DrasaVoLogicException(message));
    }

    /// <summary>
    /// Implementatial class used for log showing.
    /// </summary>
    public class LoggerImpl
    {
        /// <summary>
        /// Used by Log(string). If it is null, the message still reaches the breadcrumb path.
        /// </summary>
        private readonly Action<string> _impl;
        /// <summary>
        /// Used by the sender overloads, and a null value is tolerated in the same way.
        /// </summary>
        private readonly Action<string, Object> _implSender;

        /// <summary>
        /// Per-channel switch that every Log overload checks first.
        /// </summary>
        public bool Enabled = true;

        public LoggerImpl(Action<string> impl, Action<string, Object> implSender)
        {
            _impl = impl;
            _implSender = implSender;
        }

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Log(string message)
        {
            if (Enabled == false)
            {
                return;
            }

            Impl(message);

            LogBreadcrubmb(message);
        }

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Log(object message)
        {
            // Calls ToString on message, so a null message throws NullReferenceException.
            Log(message.ToString());
        }

        /// <summary>
        /// Logs the specified sender.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="message">The message.</param>
        public void Log(object sender, object message)
        {
            if (Enabled == false)
            {
                return;
            }

            // For example, sender "Menu" and message "ok" give "[Menu] ok".
            string messageToLog = string.Format(MessageFormat, GetTypeWithoutNamespace(sender), message);
            // A sender that is not a Unity object appears only in the text prefix, not as the
            // console's context object.
            ImplSender(messageToLog, sender as Object);
            LogBreadcrubmb(messageToLog);
        }

        public void LogFormat(object sender, string message, params object[] args)
        {
            // The formatted text becomes the message part of the "[sender] message" line.
            Log(sender, string.Format(message, args));
        }

        private void Impl(string message)
        {
            if (_impl != null)
            {
                _impl(message);
            }
        }

        private void ImplSender(string message, Object sender)
        {
            if (_implSender != null)
            {
                _implSender(message, sender);
            }
        }
    }
}
