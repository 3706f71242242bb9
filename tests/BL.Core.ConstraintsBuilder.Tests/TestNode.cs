/*
 * Plays every node the tests need with one class: a set whose DefRecord is another TestNode, a
 * record and a string field, each linked to its parent. Every Con view filters ConsData by a
 * literal key on each read, returning a new list; the single views take the first match or null.
 * AddSensitiveSet gathers sets into SensitiveSets for the assertions.
 */
using System.Collections.Generic;
using System.Linq;
using BL.Core.Interface;
using Pritatro.CommonCPS.Server.EntityModel;

namespace BL.Core.ConstraintsBuilder.Tests
{
    // Stands for the caller's node tree: one node type that serves as record set, record and string field.
    public class TestNode : IStrField, IRecord, ISet, IRecSetInternal, INodeInternal
    {
        public TestNode(string name, TestNode parent)
        {
            this.Name = name;
            this.Parent = parent;
            this.SensitiveSets = new List<string>();
        }

        public string Name { get; private set; }
        public INode Parent { get; private set; }
        public string FullName { get; set; }
        /// <summary>
        /// Never virtual, so no test covers virtual nodes.
        /// </summary>
        public bool IsVirtual { get { return false; } }
        public bool IsAskProtected { get; set; }
        /// <summary>
        /// Null until attached; any Con view read before that throws ArgumentNullException from
        /// Where.
        /// </summary>
        public IList<KeyValuePair<string, ConsMethodInfo>> ConsData { get; set; }
        public IRecord DefRecord { get; set; }
        public SetType RecSetType { get { return SetType.DBRecord; } }
        /// <summary>
        /// Keeps duplicates and the order of the calls.
        /// </summary>
        public List<string> SensitiveSets { get; private set; }

        /// <summary>
        /// The keys equal the CommonElements values, e.g. ConValueConvertBack reads
        /// "ValueConverterToSetValue" and ConDefaultValue reads "Default".
        /// </summary>
        public IList<ConsMethodInfo> ConApplicable { get { return this.Cons("Applicable"); } }
        public IList<ConsMethodInfo> ConVisible { get { return this.Cons("Visible"); } }
        public IList<ConsMethodInfo> ConValid { get { return this.Cons("Valid"); } }
        public IList<ConsMethodInfo> ConEditable { get { return this.Cons("Editable"); } }
        public IList<ConsMethodInfo> ConPreCheck4SetValue { get { return this.Cons("PreCheck4SetValue"); } }
        public ConsMethodInfo ConWeakTypeTieredOut { get { return this.Con("WeakTypeTieredOut"); } }
        public ConsMethodInfo ConDefaultValue { get { return this.Con("Default"); } }
        public ConsMethodInfo ConValueMask { get { return this.Con("ValueMask"); } }
        public ConsMethodInfo ConValueConvertBack { get { return this.Con("ValueConverterToSetValue"); } }
        public ConsMethodInfo ConPassiveValueSetter { get { return this.Con("PassiveValueSetter"); } }
        public ConsMethodInfo ConMaxLengthConstraint { get { return this.Con("MaxLength"); } }
        public ConsMethodInfo ConActiveValueSetter { get { return this.Con("ActiveValueSetter"); } }
        public ConsMethodInfo ConMaxNumConstraint { get { return this.Con("MaxNum"); } }
        public ConsMethodInfo ConMinNumConstraint { get { return this.Con("MinNum"); } }

        public void AddSensitiveSet(IList<string> sets)
        {
            // A null list adds nothing.
            if (sets != null)
            {
                this.SensitiveSets.AddRange(sets);
            }
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void ValidateAllCons_Initialize()
        {
        }

        private IList<ConsMethodInfo> Cons(string conType)
        {
            return this.ConsData.Where(con => con.Key == conType).Select(con => con.Value).ToList();
        }

        private ConsMethodInfo Con(string conType)
        {
            // With several entries of one key only the first in ConsData order is seen.
            return this.Cons(conType).FirstOrDefault();
        }
    }
}
