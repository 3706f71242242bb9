/*
 * Tests AttachDepUtility, which copies the map's constraints onto nodes, using TestNode trees and
 * the constraint classes of the Standard and Common repositories. They cover what AttachField puts
 * into ConsData and the sensitive sets, the broken definitions it refuses and their error codes,
 * the release filter against each utility's own version, and AttachRecSet on a set and its default
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BL.Core.Interface;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Xunit;

namespace BL.Core.ConstraintsBuilder.Tests
{
    public class AttachDepUtilityTests
    {
        /// <summary>
        /// The default record is named after the set with "[%d]", e.g. "Item[%d]".
        /// </summary>
        private static TestNode Set(string name)
        {
            TestNode set = new TestNode(name, null);
            set.DefRecord = new TestNode(name + "[%d]", set);
            return set;
        }

        /// <summary>
        /// Every call builds a new set, so fields from separate calls share no nodes; FullName
        /// follows the default record, e.g. "Item[%d].Name".
        /// </summary>
        private static TestNode Field(string setName, string name)
        {
            TestNode record = (TestNode)Set(setName).DefRecord;
            TestNode field = new TestNode(name, record);
            field.FullName = record.Name + "." + name;
            return field;
        }

        /// <summary>
        /// Keeps the order of ConsData.
        /// </summary>
        private static IList<string> MaxLengths(IList<KeyValuePair<string, ConsMethodInfo>> cons)
        {
            return cons.Where(con => con.Key == "MaxLength").Select(con => con.Value.MethodName).ToList();
        }

        [Fact]
        public void AttachFieldSetsTheConstraintsAndTheSensitiveSets()
        {
            TestNode field = Field("Item", "Name");
            field.IsAskProtected = true;
            new AttachDepUtility(PACType.Standard).AttachField(field);
            // Six is the five entries the map holds for "Name" (NameVisibleForPhoenix is left out
            // of it) plus AskProtectedEditable, which the IsAskProtected flag brings in.
            Assert.Equal(6, field.ConsData.Count);
            Assert.Equal("AskProtectedCons.AskProtectedEditable", Assert.Single(field.ConEditable).MethodName);
            // NameValid's ReferSet order, with the Optional "Tax" included.
            Assert.Equal(new[] { "Price", "Tax" }, field.SensitiveSets);
        }

        [Fact]
        public void AttachFieldRefusesBrokenDefinitions()
        {
            AttachDepUtility utility = new AttachDepUtility(PACType.Standard);
            TestNode notDefault = Field("Item", "Name");
            notDefault.FullName = "Item[0].Name";
            // Assert.Throws checks the exact type, so a subclass of Exception here would fail the
            // test.
            Assert.Throws<Exception>(() => utility.AttachField(notDefault));
            // The accepted Editable AskProtectedEditable returns bool; MismatchedEditable returns
            // string and is expected to give BC2009. "Checked" has two PreCheck4SetValue methods
            // and is expected to give BC2008.
            Assert.Contains("BC2009", Assert.Throws<InvalidOperationException>(() => utility.AttachField(Field("Item", "Mismatched"))).Message);
            Assert.Contains("BC2008", Assert.Throws<InvalidOperationException>(() => utility.AttachField(Field("Item", "Checked"))).Message);
        }

        [Fact]
        public void ReleaseFilterKeepsTheLatestReleaseNotAboveEachUtilitysOwn()
        {
            TestNode second = Field("Item", "Name");
            // Each utility filters by its own release: "2.0" keeps NameMaxLength2, while "1.5"
            // keeps NameMaxLength1 (release 1.0), since 2.0 is above 1.5.
            new AttachDepUtility(PACType.Standard, "2.0").AttachField(second);
            TestNode first = Field("Item", "Name");
            new AttachDepUtility(PACType.Standard, "1.5").AttachField(first);

            Assert.Equal(new[] { "ItemCons.NameMaxLength2" }, MaxLengths(second.ConsData));
            Assert.Equal(new[] { "ItemCons.NameMaxLength1" }, MaxLengths(first.ConsData));
            // Four is the two Applicable entries, NameValid and one MaxLength; no Editable, as
            // IsAskProtected is not set.
            Assert.Equal(4, first.ConsData.Count);
            // The shared map still holds both MaxLength methods, so neither attach changed it and
            // the second utility's choice is its own.
            Assert.Equal(2, MaxLengths(ConstraintMapTests.Map().RetreiveFieldConstraintMethods("Item", "Name")).Count);
        }

        [Fact]
        public void AttachRecSetAttachesTheSetAndItsDefaultRecord()
        {
            TestNode set = Set("Item");
            AttachDepUtility utility = new AttachDepUtility(PACType.Standard);
            utility.AttachRecSet(set);
            Assert.Equal("ItemCons.ItemMaxNum", set.ConMaxNumConstraint.MethodName);
            TestNode record = (TestNode)set.DefRecord;
            // The "Record" host puts RecordValid on the default record and its "Price" ReferSet in
            // that record's sensitive sets, while the "RecSet" host put ItemMaxNum on the set.
            Assert.Equal("ItemCons.RecordValid", Assert.Single(record.ConValid).MethodName);
            Assert.Equal(new[] { "Price" }, record.SensitiveSets);
            // OrderCons hosts under "Order", and this set is expected to throw a plain Exception.
            Assert.Throws<Exception>(() => utility.AttachRecSet(Set("Order")));
        }
    }
}
