/*
 * Declares the attributes that turn a static method into a constraint, all plain data holders read
 * by reflection. The class attribute names the set whose nodes the methods serve and gives the
 * class's constraint level. The method attributes name the host field and con type, the sets the
 * method reads, the set fields that trigger it, the products and release it belongs to, and
 * allowed exceptions. All but ReleaseVersion and ConsException may repeat on one method, so one
 * method can serve several hosts.
 */
using System;
using Pritatro.CommonCPS.Server.EntityModel;

namespace BL.Core.Interface
{
    /// <summary>
    /// Without AllowMultiple a class carries at most one; SetName is matched against set names in
    /// lookups, e.g. "Item" for ItemCons.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConstraintSettingClassAttribute : Attribute
    {
        public ConstraintSettingClassAttribute(string setName, ConstraintLevel conLevel)
        {
            this.SetName = setName;
            this.ConLevel = conLevel;
        }

        public string SetName { get; private set; }
        public ConstraintLevel ConLevel { get; private set; }
    }

    /// <summary>
    /// Each copy makes a separate map entry with its own flags; ConstraintMapTests expects
    /// NameApplicable's "Code" copy to keep Enforced false and RecordPos 2 while its "Name" copy
    /// keeps the defaults.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class HostNodeAttribute : Attribute
    {
        public HostNodeAttribute(string fieldName, string conType)
        {
            this.FieldName = fieldName;
            this.ConType = conType;
            // Enforced and both mode flags start true; Overwritable and RecordPos keep false and 0
            // unless a named argument sets them.
            this.Enforced = true;
            this.EnabledInRMMode = true;
            this.EnabledInCPSMode = true;
        }

        public string FieldName { get; private set; }
        public string ConType { get; private set; }
        public bool Enforced { get; set; }
        public bool Overwritable { get; set; }
        public bool EnabledInRMMode { get; set; }
        public bool EnabledInCPSMode { get; set; }
        public int RecordPos { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ReferSetAttribute : Attribute
    {
        public ReferSetAttribute(string setName)
        {
            this.SetName = setName;
        }

        public string SetName { get; private set; }
        /// <summary>
        /// The tests expect Optional sets still to appear in the dependent sets: NameValid's "Tax"
        /// is Optional yet listed after "Price".
        /// </summary>
        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class TriggerAttribute : Attribute
    {
        public TriggerAttribute(string setName, string fieldName)
        {
            this.SetName = setName;
            this.FieldName = fieldName;
        }

        public string SetName { get; private set; }
        public string FieldName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ProductCPVersionAttribute : Attribute
    {
        public ProductCPVersionAttribute(string product, string startVersion)
        {
            this.ProductCPVersoin = new ProductCPVersionSection { Product = product, StartVersion = startVersion };
        }

        /// <summary>
        /// The setter is public, unlike the other properties here; PhoenixTempRemove.RemovePhonix
        /// sets it to null on Phoenix attributes.
        /// </summary>
        public ProductCPVersionSection ProductCPVersoin { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ReleaseVersionAttribute : Attribute
    {
        public ReleaseVersionAttribute(string releaseVersion)
        {
            // At most one per method, so a constraint has one release version; the tests expect an
            // attaching utility to keep the latest one not above its own.
            this.ReleaseVersoin = new ReleaseVersionSection { ReleaseVersion = releaseVersion };
        }

        public ReleaseVersionSection ReleaseVersoin { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ConsExceptionAttribute : Attribute
    {
        public ConsExceptionAttribute(ConstraintExceptionType source)
        {
            this.Source = source;
        }

        public ConstraintExceptionType Source { get; private set; }
    }
}
