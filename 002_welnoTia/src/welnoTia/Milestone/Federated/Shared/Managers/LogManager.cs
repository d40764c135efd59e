/*
 * Routes error and event logging to one SolvaVex LogInstance that writes to Defaults.LogFolder
 * under the given log name. Each overload forwards its arguments unchanged except DisplayUI, which
 * is accepted but always passed on as false.
 */
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using System;
using welnoTia.Milestone.Federated.Shared.Interfaces;
using welnoTia.Milestone.Federated.Shared.Models;

namespace welnoTia.Milestone.Federated.Shared.Managers {
	public class LogManager : ILogManager {
		public LogInstance Logger;

		public LogManager(string _logName) {
			// Built once per LogManager with LOW_LEVEL priority; every overload below shares it.
			Logger = new LogInstance(LogPriority.LOW_LEVEL, Defaults.LogFolder, _logName, 30);
		}

		public void LogError(Exception ex, string ClassName, string MethodName, bool DisplayUI = false) {
			Logger.LogError( ex, ClassName, MethodName, false);
		}

		public void LogError(string ex, string ClassName, string MethodName, bool DisplayUI = false) {
			Logger.LogError( ex, ClassName, MethodName, false);
		}

		public void LogError(Exception ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false) {
			Logger.LogError( ex, ErrorObject, ClassName, MethodName, false);
		}

		public void LogError(string ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false) {
			Logger.LogError( ex, ErrorObject, ClassName, MethodName, false);
		}

		public void LogEvent(LogPriority Priority, string EventType, string EventDescription, string ClassName, string MethodName) {
			Logger.LogEvent(Priority, EventType, EventDescription, ClassName, MethodName);
		}

		public void LogEvent(LogPriority Priority, string EventType, object EventObject, string ClassName, string MethodName) {
			Logger.LogEvent( Priority, EventType, EventObject, ClassName, MethodName);
		}
	}
}
