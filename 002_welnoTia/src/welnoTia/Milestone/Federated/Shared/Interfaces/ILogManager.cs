/*
 * Declares the logging calls: errors arrive as an exception or a plain message, optionally with an
 * object describing the data involved, and events carry a priority and type. Callers pass their
 * own class and method names, and notifyHub defaults to false.
 */
using SolvaVex.Core.Constructs;
using System;

namespace welnoTia.Milestone.Federated.Shared.Interfaces
{
    /// <summary>
    /// The log every manager writes to through its master.
    /// </summary>
    public interface ILogManager
    {
        void LogError(Exception ex, string ClassName, string MethodName, bool notifyHub = false);
        void LogError(string ex, string ClassName, string MethodName, bool notifyHub = false);
        void LogError(Exception ex, object ErrorObject, string ClassName, string MethodName, bool notifyHub = false);
        void LogError(string ex, object ErrorObject, string ClassName, string MethodName, bool notifyHub = false);
        void LogEvent(LogPriority Priority, string EventType, string EventDescription, string ClassName, string MethodName);
        void LogEvent(LogPriority Priority, string EventType, object EventObject, string ClassName, string MethodName);
    }
}
