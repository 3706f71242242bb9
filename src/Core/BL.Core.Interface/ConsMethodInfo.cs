/*
 * Describes one constraint method bound to one host node and con type: the reflected method, its
 * "Class.Method" name, the sets it reads, its level, the flags taken from its HostNode attribute,
 * its triggers and its version data. It is built with the fixed parts and then filled through the
 * settable properties and the two Add methods. Clone gives a shallow copy, so one method can yield
 * separate entries per host, each with its own flags. CompareTo orders entries by level only.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Pritatro.CommonCPS.Server.EntityModel;

namespace BL.Core.Interface
{
    public class ConsMethodInfo : ICloneable, IComparable<ConsMethodInfo>
    {
        /// <summary>
        /// reqSetNames and setName are not kept. method must not be null, since method.Name is
        /// read.
        /// </summary>
        public ConsMethodInfo(ConstraintLevel level, IList<string> reqSetNames, IList<string> setNames, MethodInfo method, string className, string setName)
        {
            this.MethodInfo = method;
            // For example className "ItemCons" and method NameValid give "ItemCons.NameValid", the
            // form the tests look up.
            this.MethodName = className + "." + method.Name;
            this.LstDepSets = setNames;
            // A null set list forces StaticFixed whatever level is passed: ItemCons is declared
            // Field, yet NameApplicable, with no ReferSet, is expected to be StaticFixed.
            this.ConstraintLevel = setNames == null ? ConstraintLevel.StaticFixed : level;
        }

        public MethodInfo MethodInfo { get; private set; }
        public string MethodName { get; private set; }
        public IList<string> LstDepSets { get; private set; }
        public ConstraintLevel ConstraintLevel { get; private set; }
        public int RecordPos { get; set; }
        public bool Enforced { get; set; }
        public bool Overwritable { get; set; }
        public bool EnabledInRMMode { get; set; }
        public bool EnabledInCPSMode { get; set; }
        public ConstraintExceptionType ConstraintExceptionType { get; set; }
        public IList<TriggerData> TriggerNames { get; set; }
        /// <summary>
        /// Stays null until a non-null section is added, so readers must allow for null as well as
        /// a list.
        /// </summary>
        public IList<ProductCPVersionSection> LstProductCPVersion { get; private set; }
        public ReleaseVersionSection LstReleaseVersion { get; private set; }

        /// <summary>
        /// Null sections are skipped, which drops the attributes RemovePhonix has cleared; the list
        /// is created on the first real section.
        /// </summary>
        public void AddProductCPVersionSection(ProductCPVersionSection section)
        {
            if (section == null)
            {
                return;
            }

            if (this.LstProductCPVersion == null)
            {
                this.LstProductCPVersion = new List<ProductCPVersionSection>();
            }
            this.LstProductCPVersion.Add(section);
        }

        public void AddReleaseVersionSection(ReleaseVersionSection section)
        {
            // Replaces any earlier section; null clears it.
            this.LstReleaseVersion = section;
        }

        public object Clone()
        {
            // MemberwiseClone copies references, so a clone shares MethodInfo and any existing
            // LstDepSets, TriggerNames and LstProductCPVersion lists with its original; adding a
            // section to a shared list shows in both.
            return this.MemberwiseClone();
        }

        public int CompareTo(ConsMethodInfo other)
        {
            // Compares the enum values StaticFixed 0, Field 1, Selectable 2; a null other throws
            // NullReferenceException, and equal levels give 0.
            return this.ConstraintLevel.CompareTo(other.ConstraintLevel);
        }
    }

    /// <summary>
    /// One set and field pair from a Trigger attribute, e.g. ("Price", "Amount") on NameValid.
    /// </summary>
    public class TriggerData
    {
        public TriggerData(string setName, string fieldName)
        {
            this.SetName = setName;
            this.FieldName = fieldName;
        }

        public string SetName { get; private set; }
        public string FieldName { get; private set; }
    }
}
