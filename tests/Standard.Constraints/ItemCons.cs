/*
 * Fixtures for set "Item" in the Standard repository, each method set up for one rule of the map
 * or of attaching: a shared host, product versions, refer sets and triggers, release versions, a
 * mismatched return type, duplicate pre-checks, and set and record hosts. Return values are fixed;
 * the tests depend on the attributes and signatures.
 */
using BL.Core.Interface;

namespace Standard.Constraints
{
    [ConstraintSettingClass("Item", ConstraintLevel.Field)]
    public class ItemCons
    {
        [HostNode("Name", "Applicable")]
        [HostNode("Code", "Applicable", Enforced = false, RecordPos = 2)]
        public static bool NameApplicable(INode node)
        {
            return true;
        }

        [HostNode("Name", "Applicable")]
        [ProductCPVersion("Phoenix", "1.0")]
        [ProductCPVersion("Hydra", "2.0")]
        public static bool NameApplicableForHydra(INode node)
        {
            return true;
        }

        [HostNode("Name", "Visible")]
        [ProductCPVersion("Phoenix", "1.0")]
        public static bool NameVisibleForPhoenix(INode node)
        {
            return true;
        }

        [HostNode("Name", "Valid")]
        [ReferSet("Price")]
        [ReferSet("Tax", Optional = true)]
        [Trigger("Price", "Amount")]
        public static bool NameValid(INode node)
        {
            return true;
        }

        [HostNode("Name", "MaxLength")]
        [ReleaseVersion("1.0")]
        public static int NameMaxLength1(INode node)
        {
            return 10;
        }

        [HostNode("Name", "MaxLength")]
        [ReleaseVersion("2.0")]
        public static int NameMaxLength2(INode node)
        {
            return 20;
        }

        [HostNode("Mismatched", "Editable")]
        public static string MismatchedEditable(INode node)
        {
            return null;
        }

        /// <summary>
        /// Two pre-checks on the same field, for the BC2008 test.
        /// </summary>
        [HostNode("Checked", "PreCheck4SetValue")]
        public static string CheckedPreCheckA(INode node, string value)
        {
            return null;
        }

        [HostNode("Checked", "PreCheck4SetValue")]
        public static string CheckedPreCheckB(INode node, string value)
        {
            return null;
        }

        /// <summary>
        /// The host names "RecSet" and "Record" attach these to the set and to its default record
        /// rather than to a field.
        /// </summary>
        [HostNode("RecSet", "MaxNum")]
        public static int ItemMaxNum(INode node)
        {
            return 5;
        }

        [HostNode("Record", "Valid")]
        [ReferSet("Price")]
        public static bool RecordValid(INode node)
        {
            return true;
        }
    }

    // Refused by AttachRecSet: a constraint hosted under its set's own name.
    [ConstraintSettingClass("Order", ConstraintLevel.Field)]
    public class OrderCons
    {
        [HostNode("Order", "Applicable")]
        public static bool OrderApplicable(INode node)
        {
            return true;
        }
    }
}
