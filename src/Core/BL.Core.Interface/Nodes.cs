/*
 * Describes the node tree that constraints are attached to: record sets hold a default record,
 * records hold fields, and each node reaches its parent through Parent. Every node carries
 * ConsData, a list of con type and ConsMethodInfo pairs; the typed Con members are views of it,
 * list-valued where a con type may occur several times and single where one is used.
 * AddSensitiveSet receives the sets a node's constraints depend on. The Internal interfaces add
 * the default record and an initialization hook.
 */
using System.Collections.Generic;
using Pritatro.CommonCPS.Server.EntityModel;

namespace BL.Core.Interface
{
    // The caller's node tree implements these; a node's Con* members are its views of its ConsData by con type.
    public interface INode
    {
        string Name { get; }
        INode Parent { get; }
        bool IsVirtual { get; }
        /// <summary>
        /// A list rather than a dictionary, so one key may occur several times, as with the two
        /// Applicable entries of "Name".
        /// </summary>
        IList<KeyValuePair<string, ConsMethodInfo>> ConsData { get; set; }
        IList<ConsMethodInfo> ConApplicable { get; }
        IList<ConsMethodInfo> ConVisible { get; }
        /// <summary>
        /// The tests expect AttachField to pass the dependent sets here, e.g. "Price" and "Tax" for
        /// "Name".
        /// </summary>
        void AddSensitiveSet(IList<string> sets);
    }

    public interface INodeInternal
    {
        void ValidateAllCons_Initialize();
    }

    public interface IField : INode
    {
        string FullName { get; }
        bool IsAskProtected { get; }
        IList<ConsMethodInfo> ConValid { get; }
        IList<ConsMethodInfo> ConEditable { get; }
        IList<ConsMethodInfo> ConPreCheck4SetValue { get; }
        /// <summary>
        /// Single-valued views give one method or null where the con type is absent.
        /// </summary>
        ConsMethodInfo ConWeakTypeTieredOut { get; }
        ConsMethodInfo ConDefaultValue { get; }
        ConsMethodInfo ConValueMask { get; }
        ConsMethodInfo ConValueConvertBack { get; }
        ConsMethodInfo ConPassiveValueSetter { get; }
    }

    public interface IBoolField : IField
    {
    }

    public interface IStrField : IField
    {
        ConsMethodInfo ConMaxLengthConstraint { get; }
    }

    public interface IListField : IField
    {
        IList<ConsMethodInfo> ConValidChoiceItemValue { get; }
    }

    public interface IRefField : IField
    {
        IList<ConsMethodInfo> ConValidSelRecord { get; }
        IList<ConsMethodInfo> ConValidPrependValue { get; }
    }

    public interface INumericField : IField
    {
        ConsMethodInfo ConStepConstraint { get; }
    }

    public interface IIntegerField : INumericField
    {
    }

    public interface IDecimalField : INumericField
    {
    }

    public interface IRecord : INode
    {
        IList<ConsMethodInfo> ConValid { get; }
        ConsMethodInfo ConActiveValueSetter { get; }
    }

    public interface IRecSet : INode
    {
        ConsMethodInfo ConMaxNumConstraint { get; }
        ConsMethodInfo ConMinNumConstraint { get; }
        SetType RecSetType { get; }
    }

    public interface ISet : IRecSet
    {
        ConsMethodInfo ConActiveValueSetter { get; }
    }

    public interface IRecSetInternal
    {
        /// <summary>
        /// The template record of the set; the tests expect a field whose FullName has a concrete
        /// index such as "Item[0].Name" rather than the "[%d]" form to be refused.
        /// </summary>
        IRecord DefRecord { get; }
    }
}
