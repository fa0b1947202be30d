// Stand-in for System.Deployment.Application.ApplicationDeployment (ClickOnce), which Mono lacks.
// The program here is never deployed over the network: IsNetworkDeployed is false and
// CurrentDeployment throws, as ClickOnce does for a program started from its folder.
using System;

namespace System.Deployment.Application
{
    public sealed class ApplicationDeployment
    {
        private ApplicationDeployment()
        {
        }

        public static bool IsNetworkDeployed
        {
            get { return false; }
        }

        public static ApplicationDeployment CurrentDeployment
        {
            get { throw new InvalidDeploymentException("Приложение не развернуто по сети."); }
        }

        public Uri ActivationUri
        {
            get { return null; }
        }

        public bool CheckForUpdate()
        {
            return false;
        }

        public bool Update()
        {
            return false;
        }
    }

    public class InvalidDeploymentException : SystemException
    {
        public InvalidDeploymentException(string message)
            : base(message)
        {
        }
    }
}
