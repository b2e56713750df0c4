using System;
using SOLRELIO.UI;
using SOLRELIO.Network;
using SOLRELIO.Core;
using System.Threading;
using SOLRELIO.Infrastructure;

namespace SOLRELIO.Infrastructure
{
    /// <summary>
    /// Process-wide holder for the UI synchronization context. It must be assigned before any code
    /// posts to it.
    /// </summary>
    public class UIThreadContext
    {
        public static SynchronizationContext UIContext;
    }

    /// <summary>
    /// Describes a use case run against a device. Data is filled in later by whoever raises the
    /// trigger.
    /// </summary>
    public class UseCaseInfo
    {
        public UseCaseInfo(string useCaseName, IDevice device, string actionType)
        {
            Device = device;
            Name = useCaseName;
            ActionType = actionType;
        }

        #region Properties
        public IDevice Device
        {
            get; 
            set;
        }

        /// <summary>
        /// UseCase Name , Required property for triggers like
        /// UseCase.OnSuccess , UseCase.OnFailure, UseCase.OnExecuting , UseCase.OnActivating
        /// </summary>
        public string Name
        {
            get; 
            set;
        }

        /// <summary>
        /// Set the return data for triggers like 
        /// OnSuccess, OnFailure ( will contain the exception text if any)
        /// </summary>
        public Object Data
        {
            get;
            set;
        }

        public string ActionType
        {
            get;
            set;
        }
        #endregion
    }
}
