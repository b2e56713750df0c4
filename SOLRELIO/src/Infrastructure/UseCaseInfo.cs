/*
 * Describes a use case: the constructor sets its name, device and action type, while Data stays
 * null until a caller assigns it. Every property can be reassigned.
 */
using SOLRELIO.Network;
namespace SOLRELIO.Infrastructure
{
    public class UseCaseInfo
    {
        public UseCaseInfo(string useCaseName, IDevice device,string actionType)
        {
            Device = device;
            Name = useCaseName;
            ActionType = actionType;
        }
        public IDevice Device
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public object Data
        {
            get;
            set;
        }
        public string ActionType
        {
            get;
            set;
        }
    }
}
