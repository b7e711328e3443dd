/*
 * Routes debug and error messages through a static facade to one ILogger kept in a shared static
 * field. The field starts as the Android logger and can be swapped by Init. Init and both Debug
 * overloads carry Conditional("DEBUG"), so calls to them are dropped at compile time wherever
 * DEBUG is not defined, which leaves the Android logger in place in such builds. The Error
 * overloads forward without any condition. Step returns a nested Stopwatch that starts timing on
 * creation and stops on Dispose, for use in a using block. DefaultLogger is an ILogger whose
 * methods do nothing.
 */
using System;
using System.Diagnostics;
using Zendelix.Engine;

namespace Zendelix.Services
{
    /// <summary>
    /// Simple <see cref="T:System.Console"/>-like singleton class that provides logging ability.
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Shared by every static method below and replaced only through Init.
        /// </summary>
        private static ILogger _impl = new Zendelix.Engine.AndroidEx.AndroidLogger();

        /// <summary>
        /// Create a new Stopwatch.
        /// </summary>
        /// <param name="name">Step name</param>
        public static Stopwatch Step(string name)
        {
            return new Stopwatch(name);
        }

        /// <summary>
        /// Initialize the logger. This must be the first method called.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Init( ILogger logger )
        {
            _impl = logger;
        }

        public static string RestoreError()
        {
            return null;

        }

        public static void PersistError(Exception e)
        {
            // Writes the exception's full text, prefixed with a marker, through the current
            // implementation's Error.
            _impl.Error(string.Concat("!!!ERROR!!! ", e.ToString()));
        }

        [Conditional("DEBUG")]
        public static void Debug(object message)
        {
            _impl.Debug(message);
        }


        [Conditional("DEBUG")]
        public static void Debug(string format, params object[] args)
        {
            _impl.Debug(format, args);
        }

        public static void Error( Exception e )
        {
            _impl.Error(e);
        }

        public static void Error( string message, Exception e )
        {
            // Joins the caller's text and the exception's ToString output into one message,
            // separated by a colon.
            _impl.Error("{0}: {1}", message, e.ToString());
        }

        public static void Error( string message, params object[] args )
        {
            _impl.Error(message, args);
        }

        public class Stopwatch : IDisposable
        {
            private System.Diagnostics.Stopwatch _watch;
            private string _name;

            public Stopwatch(string name)
            {
                _name = name;
                _watch = new System.Diagnostics.Stopwatch();
                _watch.Start();
            }

            public void Dispose()
            {
                // Ends timing when the using block that holds this object exits.
                _watch.Stop();
                _watch = null;
            }
        }
    }

    public class DefaultLogger : ILogger
    {
        public void Debug(object message) {}
        public void Debug(string format, params object[] args)
        {
        }

        public void Error(Exception e) {}
        public void Error(string format, params object[] args)
        {
        }
    }
}
