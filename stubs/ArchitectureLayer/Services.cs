// Stand-in for the ArchitectureLayer host framework (Services namespace): the services manager of the host.
// It records the events and errors it is told, runs the external services that the host's screens answer,
// and holds the graphical and asynchronous services that the host registers. Not a real services manager.
#region Class's using
using System;
using System.Collections.Generic;
#endregion

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// Level of a notified error
    /// </summary>
    public enum ErrorLevel
    {
        CriticalError
    }

    /// <summary>
    /// Result of a service execution
    /// </summary>
    public enum ServiceResult
    {
        Success,
        Failure
    }

    /// <summary>
    /// Owner of a service
    /// </summary>
    public interface IServiceOwner
    {
    }

    /// <summary>
    /// Who starts an asynchronous service and is told when it has finished
    /// </summary>
    public interface IAsynchronousServiceLauncher
    {
        /// <summary>
        /// Called when an asynchronous service has finished
        /// </summary>
        /// <param name="serviceId">the service identifier</param>
        /// <param name="owner">the service owner</param>
        /// <param name="result">the service results</param>
        void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner owner, params object[] result);
    }

    /// <summary>
    /// The services manager as the bricks see it
    /// </summary>
    public interface IServicesManager
    {
        void NotifyError(ErrorLevel errorLevel, string message);

        void NotifyEvent(string eventId, string eventArguments);

        string ExecuteExternalService(string serviceId, string serviceArguments);

        bool GraphicalServiceRegistered(string serviceId);

        bool AsynchronousServiceRegistered(string serviceId);

        bool Start(string serviceId, IAsynchronousServiceLauncher asynchronousServiceLauncher);

        bool Start(string serviceId, IAsynchronousServiceLauncher asynchronousServiceLauncher, out ServiceResult serviceResult);

        void UnregisterGraphicalService(string serviceId);
    }

    /// <summary>
    /// The host's services manager
    /// </summary>
    public class ServicesManager : IServicesManager
    {
        #region Class's members
        /// <summary>
        /// Notified events, in order : event id and arguments
        /// </summary>
        public readonly List<KeyValuePair<string, string>> events = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Notified errors, in order
        /// </summary>
        public readonly List<KeyValuePair<ErrorLevel, string>> errors = new List<KeyValuePair<ErrorLevel, string>>();

        private readonly Dictionary<string, Func<string, string>> externalServices = new Dictionary<string, Func<string, string>>();
        private readonly HashSet<string> graphicalServices = new HashSet<string>();
        private readonly Dictionary<string, Func<ServiceResult>> asynchronousServices = new Dictionary<string, Func<ServiceResult>>();
        #endregion

        #region Host's registrations
        /// <summary>
        /// Registers an external service : the host's screen that answers it
        /// </summary>
        /// <param name="serviceId">the service identifier</param>
        /// <param name="handler">takes the arguments, returns the reply</param>
        public void RegisterExternalService(string serviceId, Func<string, string> handler)
        {
            externalServices[serviceId] = handler;
        }

        /// <summary>
        /// Registers a graphical service
        /// </summary>
        /// <param name="serviceId">the service identifier</param>
        public void RegisterGraphicalService(string serviceId)
        {
            graphicalServices.Add(serviceId);
        }

        /// <summary>
        /// Registers an asynchronous service
        /// </summary>
        /// <param name="serviceId">the service identifier</param>
        /// <param name="service">the service's work, returning its result</param>
        public void RegisterAsynchronousService(string serviceId, Func<ServiceResult> service)
        {
            asynchronousServices[serviceId] = service;
        }
        #endregion

        #region IServicesManager implementation
        public void NotifyError(ErrorLevel errorLevel, string message)
        {
            errors.Add(new KeyValuePair<ErrorLevel, string>(errorLevel, message));
        }

        public void NotifyEvent(string eventId, string eventArguments)
        {
            events.Add(new KeyValuePair<string, string>(eventId, eventArguments));
        }

        public string ExecuteExternalService(string serviceId, string serviceArguments)
        {
            Func<string, string> handler;
            return serviceId != null && externalServices.TryGetValue(serviceId, out handler) ? handler(serviceArguments) : null;
        }

        public bool GraphicalServiceRegistered(string serviceId)
        {
            return serviceId != null && graphicalServices.Contains(serviceId);
        }

        public bool AsynchronousServiceRegistered(string serviceId)
        {
            return serviceId != null && asynchronousServices.ContainsKey(serviceId);
        }

        public bool Start(string serviceId, IAsynchronousServiceLauncher asynchronousServiceLauncher)
        {
            ServiceResult serviceResult;
            bool started = Start(serviceId, asynchronousServiceLauncher, out serviceResult);
            if (started)
            {
                asynchronousServiceLauncher.NotifyAsynchronousServiceExecutionFinished(serviceId, null, serviceResult);
            }
            return started;
        }

        public bool Start(string serviceId, IAsynchronousServiceLauncher asynchronousServiceLauncher, out ServiceResult serviceResult)
        {
            serviceResult = ServiceResult.Failure;
            if (!AsynchronousServiceRegistered(serviceId))
            {
                return false;
            }
            serviceResult = asynchronousServices[serviceId]();
            return true;
        }

        public void UnregisterGraphicalService(string serviceId)
        {
            if (serviceId != null)
            {
                graphicalServices.Remove(serviceId);
            }
        }
        #endregion
    }
}
