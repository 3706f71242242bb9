/*
 * Tests the constraint map built from the Standard repository plus Common through the manager's
 * cached instance. They check that the map is built once per PACType, that Extended's Selectable
 * constraint without a ReferSet is refused, that each host gets its own entry, and how refer sets,
 * triggers, levels and versions are read. They also cover test-case mode, null answers for unknown
 * names and the per-set reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BL.Core.Interface;
using BL.RFHooks;
using BL.Utility;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using Xunit;

// GlobalConst and the map manager's cache are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BL.Core.ConstraintsBuilder.Tests
{
    public class ConstraintMapTests
    {
        internal static IConstraintMap Map()
        {
            // Every call goes through the manager's cache, so all tests share one map and its
            // ConsMethodInfo objects; a test that changed them would affect the others.
            return ConstraintMapManager.Instance.CurConstraingMap(PACType.Standard);
        }

        private static ConsMethodInfo Con(string fieldName, string conType, string methodName)
        {
            // Single throws on none or several matches, so Con also checks that the entry is
            // unique.
            return Map().RetreiveFieldConstraintMethods("Item", fieldName).Single(con => con.Key == conType && con.Value.MethodName == methodName).Value;
        }

        [Fact]
        public void ManagerBuildsTheMapFromThePacTypeAndCommonRepositoriesOnce()
        {
            IConstraintMap map = Map();
            Assert.NotNull(map.RetreiveFieldConstraintMethods("Item", "Name"));
            // The set and host of AskProtectedCons in the Common repository, which shows Common's
            // classes merged into the Standard map.
            Assert.NotNull(map.RetreiveFieldConstraintMethods("IsASKProtected", "Field"));
            Assert.Same(map, Map());
        }

        [Fact]
        public void ManagerRefusesASelectableConstraintWithNoReferSet()
        {
            // The Extended repository holds SelectableCons, a Selectable constraint with no
            // ReferSet.
            InvalidOperationException error = Assert.Throws<InvalidOperationException>(() => ConstraintMapManager.Instance.CurConstraingMap(PACType.Extended));
            Assert.Contains("BC2005", error.Message);
        }

        [Fact]
        public void EachHostNodeGetsItsOwnEntryWithItsData()
        {
            ConsMethodInfo name = Con("Name", "Applicable", "ItemCons.NameApplicable");
            ConsMethodInfo code = Con("Code", "Applicable", "ItemCons.NameApplicable");
            // One method, NameApplicable, gives two separate objects, each with its own HostNode
            // data: defaults for "Name", Enforced false and RecordPos 2 for "Code".
            Assert.NotSame(name, code);
            Assert.True(name.Enforced);
            Assert.Equal(0, name.RecordPos);
            Assert.False(code.Enforced);
            Assert.Equal(2, code.RecordPos);
        }

        [Fact]
        public void ReferSetsAndTriggersGiveTheDependentSetsAndTheLevel()
        {
            ConsMethodInfo valid = Con("Name", "Valid", "ItemCons.NameValid");
            Assert.Equal(new[] { "Price", "Tax" }, valid.LstDepSets);
            // Field is the class level, kept because ReferSets exist; NameApplicable has none and
            // so gets StaticFixed from the ConsMethodInfo constructor.
            Assert.Equal(ConstraintLevel.Field, valid.ConstraintLevel);
            TriggerData trigger = Assert.Single(valid.TriggerNames);
            Assert.Equal("Price", trigger.SetName);
            Assert.Equal("Amount", trigger.FieldName);

            ConsMethodInfo applicable = Con("Name", "Applicable", "ItemCons.NameApplicable");
            Assert.Null(applicable.LstDepSets);
            Assert.Equal(ConstraintLevel.StaticFixed, applicable.ConstraintLevel);
            // With no Trigger attribute TriggerNames is null, not an empty list.
            Assert.Null(applicable.TriggerNames);
        }

        [Fact]
        public void VersionsAreReadWithPhoenixLeftOut()
        {
            // NameApplicableForHydra carries Phoenix and Hydra versions; only Hydra is left.
            ProductCPVersionSection hydra = Assert.Single(Con("Name", "Applicable", "ItemCons.NameApplicableForHydra").LstProductCPVersion);
            Assert.Equal("Hydra", hydra.Product);
            Assert.Equal("2.0", hydra.StartVersion);
            // NameVisibleForPhoenix has only Phoenix versions and so has no entry at all.
            Assert.Null(Map().GetConsMethodInfo("ItemCons", "NameVisibleForPhoenix"));
            Assert.Equal("1.0", Con("Name", "MaxLength", "ItemCons.NameMaxLength1").LstReleaseVersion.ReleaseVersion);
        }

        [Fact]
        public void TestCaseModeLeavesTheValidConstraintsOut()
        {
            // The flag is set before a new ConstraintMap is built directly, since the manager's
            // cached map may already exist; finally restores None for the other tests.
            GlobalConst.TestCategories = TestCategory.TestCases;
            try
            {
                IConstraintMap map = new ConstraintMap();
                // Only Standard's assemblies are given here, without Common.
                map.Initialize(RFHandlerFactory.Instance().GetRepositoryManager(PACType.Standard).GetConstraintAssemblies());
                IList<KeyValuePair<string, ConsMethodInfo>> cons = map.RetreiveFieldConstraintMethods("Item", "Name");
                Assert.DoesNotContain(cons, con => con.Key == "Valid");
                Assert.Contains(cons, con => con.Key == "Applicable");
            }
            finally
            {
                GlobalConst.TestCategories = TestCategory.None;
            }
        }

        [Fact]
        public void LookupsByNameAnswerNullForUnknownNames()
        {
            IConstraintMap map = Map();
            // An unknown set or field gives null, not an empty list.
            Assert.Null(map.RetreiveFieldConstraintMethods("Unknown", "Name"));
            Assert.Null(map.RetreiveFieldConstraintMethods("Item", "Unknown"));
            Assert.Equal("ItemCons.NameValid", map.GetConsMethodInfo("ItemCons", "NameValid").MethodName);
            Assert.Null(map.GetConsMethodInfo("ItemCons", "Unknown"));
            Assert.Null(map.GetConsMethodInfo("Unknown", "NameValid"));
        }

        [Fact]
        public void SetReportsCoverEveryFieldOfTheSet()
        {
            IConstraintMap map = Map();
            // The exact string, with its leading and doubled spaces, is asserted.
            Assert.Equal(new[] { " Name  -Applicable" }, map.RetrieveSplitLogicData("Item"));
            IList<ConsMethodInfo> perSet = map.RetrievePerSetDepMethodInfo("Item");
            // Eleven is every ItemCons entry but NameVisibleForPhoenix: five on "Name", two on
            // "Checked", and one each on "Code", "Mismatched", "RecSet" and "Record".
            Assert.Equal(11, perSet.Count);
            // ConsMethodInfo does not override Equals, so this finds the very object the field
            // lookup returns.
            Assert.Contains(Con("Code", "Applicable", "ItemCons.NameApplicable"), perSet);
            // Unlike the field lookup, an unknown set gives an empty list here.
            Assert.Empty(map.RetrievePerSetDepMethodInfo("Unknown"));
        }
    }
}
