/*
 * The Common repository's constraint: an Editable that answers false, hosted on "Field" of set
 * "IsASKProtected", which AttachField adds to ask-protected fields.
 */
using BL.Core.Interface;

namespace Common.Constraints
{
    [ConstraintSettingClass("IsASKProtected", ConstraintLevel.Field)]
    public class AskProtectedCons
    {
        [HostNode("Field", "Editable")]
        public static bool AskProtectedEditable(INode node)
        {
            return false;
        }
    }
}
