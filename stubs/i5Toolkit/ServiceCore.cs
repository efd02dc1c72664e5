// Stand-in for i5 Toolkit (i5.Toolkit.Core.ServiceCore): the service manager and the runner behaviour that holds it.
using UnityEngine;

namespace i5.Toolkit.Core.ServiceCore
{
    public class ServiceManager
    {
        static ServiceManager instance;

        public static ServiceManager Instance => instance ?? (instance = new ServiceManager());
    }

    public class ServiceManagerRunner : MonoBehaviour
    {
        ServiceManager serviceManager;

        public void Initialize(ServiceManager serviceManager) => this.serviceManager = serviceManager;
    }
}
