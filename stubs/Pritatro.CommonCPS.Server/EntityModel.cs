// Stand-in for the maker's common CPS server library (Pritatro.CommonCPS.Server), which is not to be had:
// only the entity model types that the constraint library reads.
namespace Pritatro.CommonCPS.Server.EntityModel
{
    public enum SetType
    {
        DBRecord
    }

    public class ProductCPVersionSection
    {
        public string Product { get; set; }
        public string StartVersion { get; set; }
    }

    public class ReleaseVersionSection
    {
        public string ReleaseVersion { get; set; }
    }
}
