/*
 * Connects the shared logger to Unity's console. LoggerBootstrap registers a ViLogImpl, which
 * sends each message to the Unity Debug call that matches its level.
 */
using System;

using UnityEngine;

using Priteza.WP.Utils.Logging;

namespace FrontEnd.UnityGL.Logging
{
    public class LoggerBootstrap
    {
        public static void InitializeUnityLogger()
        {
            ViLogger.InitializeLogger(new ViLogImpl());
        }
    }

    public sealed class ViLogImpl : Priteza.WP.Utils.Logging.IViLoggerOutput
    {
        /// <summary>
        /// Debug, Info and Trace go to the plain log, and Warn and Error go to their own channels.
        /// Fatal is wrapped in a new Exception so it shows as an exception entry. Any other level
        /// is dropped.
        /// </summary>
        public void EmitLogString(Priteza.WP.Utils.Logging.LogLevel level, string o)
        {
            if (level == Priteza.WP.Utils.Logging.LogLevel.Debug ||
                level == Priteza.WP.Utils.Logging.LogLevel.Info || 
                level == Priteza.WP.Utils.Logging.LogLevel.Trace)
            {
                Debug.Log(o);
            }
            if(level == Priteza.WP.Utils.Logging.LogLevel.Warn)
                Debug.LogWarning(o);
            if (level == Priteza.WP.Utils.Logging.LogLevel.Error)
                Debug.LogError(o);
            if(level == Priteza.WP.Utils.Logging.LogLevel.Fatal)
                Debug.LogException(new Exception(o));
        }
    }
}
