/*
 * Logging contracts: a logger with warning and error output, and a factory whose name defaults to
 * the caller's source file path.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Code
{
    public interface ILogger
    {
        void Warn(string message);

        void Error(string message, Exception exception);
    }

    public interface ILogManager
    {
        ILogger GetLogger([CallerFilePath] string name = "");
    }
}
