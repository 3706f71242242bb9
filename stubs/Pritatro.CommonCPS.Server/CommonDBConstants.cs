// Stand-in for the maker's common CPS server library (Pritatro.CommonCPS.Server), which is not to be had:
// only the constants that the constraint library reads.
namespace Pritatro.CommonCPS.Server.CommonDBConstants
{
    public enum PACType
    {
        Standard,
        Extended
    }

    public static class CommonElements
    {
        public const string IsASKProtected = "IsASKProtected";
        public const string Field = "Field";
        public const string Record = "Record";
        public const string RecSet = "RecSet";
        public const string Applicable = "Applicable";
        public const string Visible = "Visible";
        public const string PackPBAUsed = "PackPBAUsed";
        public const string MaxNum = "MaxNum";
        public const string MinNum = "MinNum";
        public const string ActiveValueSetter = "ActiveValueSetter";
        public const string Valid = "Valid";
        public const string ValidAll = "ValidAll";
        public const string Editable = "Editable";
        public const string WeakTypeTieredOut = "WeakTypeTieredOut";
        public const string Default = "Default";
        public const string ValueMask = "ValueMask";
        public const string PreCheck4SetValue = "PreCheck4SetValue";
        public const string ValueConverterToSetValue = "ValueConverterToSetValue";
        public const string PassiveValueSetter = "PassiveValueSetter";
        public const string Min = "Min";
        public const string Max = "Max";
        public const string Step = "Step";
        public const string RangeSection = "RangeSection";
        public const string Valid_ItemValue = "Valid_ItemValue";
        public const string Valid_Record = "Valid_Record";
        public const string Valid_PrependValue = "Valid_PrependValue";
        public const string RefeSetTypeList = "RefeSetTypeList";
        public const string MaxLength = "MaxLength";
    }
}
