using BL.Core.Interface;

namespace Extended.Constraints
{
    // Breaks the map: a Selectable constraint that refers no set (BC2005).
    [ConstraintSettingClass("Item", ConstraintLevel.Selectable)]
    public class SelectableCons
    {
        /// <summary>
        /// Loaded only for Extended, so the Standard map is unaffected.
        /// </summary>
        [HostNode("Name", "Applicable")]
        public static bool NameApplicable(INode node)
        {
            return true;
        }
    }
}
