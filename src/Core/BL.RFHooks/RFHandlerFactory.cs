/*
 * Hands out repository managers from one shared factory: one named after a PACType and one named
 * "Common"; each call makes a new manager.
 */
using Pritatro.CommonCPS.Server.CommonDBConstants;

namespace BL.RFHooks
{
    public class RFHandlerFactory
    {
        private static readonly RFHandlerFactory factory = new RFHandlerFactory();

        public static RFHandlerFactory Instance()
        {
            return factory;
        }

        public RepositoryManager GetRepositoryManager(PACType pacType)
        {
            // ToString gives the enum member name, so PACType.Standard makes a manager for
            // "Standard", which loads Standard.Constraints*.dll.
            return new RepositoryManager(pacType.ToString());
        }

        public RepositoryManager GetCommonRepositoryManager()
        {
            return new RepositoryManager("Common");
        }
    }
}
