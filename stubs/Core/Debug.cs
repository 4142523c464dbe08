/*
 * Stand-in for the engine's Debug: messages go to standard error with a prefix; errors and
 * exceptions are also recorded in Engine.Errors. Always a development build.
 */
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void LogWarning(object message) => Write("[Warning] ", Text(message));

        public static void LogError(object message)
        {
            string text = Text(message);
            Engine.Errors.Add(text);
            Write("[Error] ", text);
        }

        public static void LogException(Exception exception)
        {
            Engine.Errors.Add(exception.GetType().Name + ": " + exception.Message);
            Write("[Exception] ", exception.ToString());
        }

        private static string Text(object message) => message == null ? "Null" : message.ToString();
        private static void Write(string prefix, string text) => Console.Error.WriteLine(prefix + text);
    }
}
