/*
 * Builds, by reflection over a list of assemblies, the lookup tables that tie constraint methods
 * to the sets and fields they guard. Initialize walks every class carrying exactly one
 * ConstraintSettingClassAttribute. For each public method with a HostNodeAttribute,
 * ConstructConsMethodInfo turns the method's attributes into one base ConsMethodInfo. That base is
 * cloned once per HostNodeAttribute into the set/field map, and stored unchanged in the
 * class/method map. Both maps are null until Initialize runs, so every lookup method needs it
 * called first; a second call discards and rebuilds both maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using BL.Core.Interface;
using BL.Utility;
using Pritatro.CommonCPS.Server.EntityModel;

namespace BL.Core.ConstraintsBuilder
{
    public class ConstraintMap : IConstraintMap
    {
        /// <summary>
        /// Set name, then field name, then an ordered list of (constraint type, info) pairs; the
        /// same constraint type may appear several times for one field, which
        /// RetrieveSplitLogicData reports.
        /// </summary>
        private IDictionary<string, IDictionary<string, IList<KeyValuePair<string, ConsMethodInfo>>>> dicSetFieldMethodMethodInfo;
        /// <summary>
        /// Class simple name, then method name, to the uncloned base info; classes with the same
        /// simple name in different namespaces or assemblies share one inner dictionary.
        /// </summary>
        private IDictionary<string, IDictionary<string, ConsMethodInfo>> dicClassMethodMethodInfo;

        public IDictionary<string, IDictionary<string, IList<KeyValuePair<string, ConsMethodInfo>>>> DicSetFieldMethodMethodInfo
        {
            get { return dicSetFieldMethodMethodInfo; }
            set { dicSetFieldMethodMethodInfo = value; }
        }

        public IDictionary<string, IDictionary<string, ConsMethodInfo>> DicClassMethodMethodInfo
        {
            get { return dicClassMethodMethodInfo; }
            set { dicClassMethodMethodInfo = value; }
        }
        
        /// <summary>
        /// Returns the stored list itself, so changes made by the caller show up in the map; null
        /// when either the set or the field has no entries. Throws NullReferenceException if
        /// Initialize has not run.
        /// </summary>
        public IList<KeyValuePair<string, ConsMethodInfo>> RetreiveFieldConstraintMethods(string setName, string fieldName)
        {
            if (dicSetFieldMethodMethodInfo.Keys.Contains(setName)
                && dicSetFieldMethodMethodInfo[setName].Keys.Contains(fieldName))
            {
                return dicSetFieldMethodMethodInfo[setName][fieldName];
            }

            return null;
        }

        public void Initialize(List<Assembly> assemblies)
        {
             // Fresh dictionaries on each call, so nothing from an earlier Initialize survives.
             dicSetFieldMethodMethodInfo = new Dictionary<string, IDictionary<string, IList<KeyValuePair<string, ConsMethodInfo>>>>();
             dicClassMethodMethodInfo= new Dictionary<string, IDictionary<string, ConsMethodInfo>>();
            foreach (var assembly in assemblies)
            {
                foreach (var type in assembly.GetTypes())
                {
                    if (type.IsClass)
                    {
                        // inherit is false, so the attribute must be declared on the class itself;
                        // a class with none, or with more than one, is skipped without error.
                        Attribute[] attrsList = type.GetCustomAttributes(typeof(ConstraintSettingClassAttribute), false) as Attribute[];
                        if (attrsList.Length == 1)
                        {
                            ConstraintSettingClassAttribute constraintSettingClassAttr = attrsList[0] as ConstraintSettingClassAttribute;
                            if (constraintSettingClassAttr != null)
                            {   
                                // Only Field and Selectable levels are mapped; any other level
                                // stops the whole scan with BC2009, leaving the maps holding
                                // whatever earlier classes added.
                                if (constraintSettingClassAttr.ConLevel == ConstraintLevel.Field ||
                                    constraintSettingClassAttr.ConLevel == ConstraintLevel.Selectable)
                                {
                                    RetrieveMethodsOfTheClass(constraintSettingClassAttr.SetName, type, constraintSettingClassAttr.ConLevel);
                                }
                                else
                                {
                                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, 
                                        " [ConsChecking - BC2009 ] {0}: Invalid class defintion,no refer set.", 
                                        type.Name));
                                }
                            }
                        }
                    }
                }
            }
        }

        private void RetrieveMethodsOfTheClass(string setName, Type typeClass, ConstraintLevel level)
        {
            // GetMethods with no flags yields public instance and static methods, inherited ones
            // included; those without a HostNodeAttribute are dropped by the check below.
            MethodInfo[] methods = typeClass.GetMethods();
            if (methods == null || methods.Length == 0)
            {
                return;
            }

            foreach (MethodInfo method in methods)
            {
                if (CheckHostNodeExisting(method))
                {
                    // Null means the method is excluded for the current product version and goes
                    // into neither map.
                    ConsMethodInfo consMethodInfo = ConstructConsMethodInfo(level, typeClass.Name, method, setName);
                    if (consMethodInfo != null)
                    {
                        // The dependency map gets one clone per host node; the class map keeps the
                        // base info.
                        this.AddAMethodToDependencyMap(setName, method, level, typeClass.Name, consMethodInfo);
                        this.AddAMethodToDicForTest(typeClass.Name, method, setName, level, consMethodInfo);
                    }
                }
            }
        }
        /// <summary>
        /// A method counts as a constraint only when at least one HostNodeAttribute is declared
        /// directly on it.
        /// </summary>
        private bool CheckHostNodeExisting(MethodInfo method)
        {
            HostNodeAttribute[] hostNodeAttrs = (method.GetCustomAttributes(typeof(HostNodeAttribute), false) as HostNodeAttribute[]);
            if (hostNodeAttrs == null ||
                    hostNodeAttrs.Length == 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Keyed by class simple name and method name; for overloads sharing a name only the first
        /// one met is kept and later ones are ignored silently. Entries are added even when the
        /// dependency map skipped every host node of the method.
        /// </summary>
        private void AddAMethodToDicForTest(string testCaseClassName, MethodInfo method, string setName, ConstraintLevel level, ConsMethodInfo consMethodInfo)
        {
            if (dicClassMethodMethodInfo.Keys.Contains(testCaseClassName))
            {
                IDictionary<string, ConsMethodInfo> dicInfo = dicClassMethodMethodInfo[testCaseClassName];
                if (!dicInfo.Keys.Contains(method.Name))
                {
                    dicInfo.Add(method.Name, consMethodInfo);
                }
            }
            else
            {
                IDictionary<string, ConsMethodInfo> dicInfo = new Dictionary<string, ConsMethodInfo>();
                dicInfo.Add(method.Name, consMethodInfo);
                dicClassMethodMethodInfo.Add(testCaseClassName, dicInfo); 
            }
        }

        /// <summary>
        /// Adds one entry per HostNodeAttribute, so a method hosted on three fields appears under
        /// each of them, each with its own RecordPos, Enforced, Overwritable and mode flags.
        /// </summary>
        private void AddAMethodToDependencyMap(string setName, MethodInfo method, ConstraintLevel level, string className, ConsMethodInfo baseConsMethodInfo)
        {
            try
            {
                HostNodeAttribute[] hostNodeAttrs = (method.GetCustomAttributes(typeof(HostNodeAttribute), false) as HostNodeAttribute[]);

                if (hostNodeAttrs.Length == 0)
                {
                    return;
                }

                for (int i = 0; i < hostNodeAttrs.Length; i++)
                {
                    string fieldName = hostNodeAttrs[i].FieldName;
                    string conType = hostNodeAttrs[i].ConType;

                    bool enforced = hostNodeAttrs[i].Enforced;
                    bool overwritable = hostNodeAttrs[i].Overwritable;
                    bool enabledInRMMode = hostNodeAttrs[i].EnabledInRMMode;
                    bool enabledInCPSMode = hostNodeAttrs[i].EnabledInCPSMode;

                    // Cloning keeps the per-attribute settings from overwriting each other or the
                    // base info stored in the class map.
                    ConsMethodInfo newConsMethodInfo = baseConsMethodInfo.Clone() as ConsMethodInfo;
                    newConsMethodInfo.RecordPos = hostNodeAttrs[i].RecordPos;
                    newConsMethodInfo.Enforced = enforced;
                    newConsMethodInfo.Overwritable = overwritable;
                    newConsMethodInfo.EnabledInRMMode = enabledInRMMode;
                    newConsMethodInfo.EnabledInCPSMode = enabledInCPSMode;

                    // In TestCases mode any constraint type containing "Valid" is left out of this
                    // map; the other listed forms all contain that text too, so this first test
                    // decides the outcome.
                    if (GlobalConst.TestCategories == TestCategory.TestCases && (conType.Contains("Valid") || conType.Contains("ValidAll") || conType.Contains("Valid_ItemValue") || conType.Contains("Valid_PrependValue") || conType.Contains("Valid_Record")))
                    { continue; }

                    // A Selectable constraint must depend on at least one set unless it is hosted
                    // on the RecSet field; otherwise BC2005 aborts Initialize.
                    if (level == ConstraintLevel.Selectable)
                    {
                        if (newConsMethodInfo.LstDepSets == null ||
                            newConsMethodInfo.LstDepSets.Count == 0)
                        {
                            if (fieldName != "RecSet")
                            {
                                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, " [ConsChecking - BC2005 ] {0}: Invalid constraint,no refer set.", newConsMethodInfo.MethodName));
                            }
                        }
                    }
                    IDictionary<string, IList<KeyValuePair<string, ConsMethodInfo>>> dicFieldConsMethod = null;
                    // Set and field levels are created on first use, so a set appears only if at
                    // least one host node survived the filters above.
                    if (dicSetFieldMethodMethodInfo.Keys.Contains(setName))
                    {
                        dicFieldConsMethod = dicSetFieldMethodMethodInfo[setName];
                    }
                    else
                    {
                        dicFieldConsMethod = new Dictionary<string, IList<KeyValuePair<string, ConsMethodInfo>>>();
                        dicSetFieldMethodMethodInfo.Add(setName, dicFieldConsMethod);
                    }

                    IList<KeyValuePair<string, ConsMethodInfo>> lstConsMethod = null;
                    if (dicFieldConsMethod.Keys.Contains(fieldName))
                    {
                        lstConsMethod = dicFieldConsMethod[fieldName];
                    }
                    else
                    {
                        lstConsMethod = new List<KeyValuePair<string, ConsMethodInfo>>();
                        dicFieldConsMethod.Add(fieldName, lstConsMethod);
                    }
                    // Appended, so order follows reflection order of methods, then of attributes,
                    // and duplicates are kept.
                    lstConsMethod.Add(new KeyValuePair<string, ConsMethodInfo>(conType, newConsMethodInfo));
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        private ConsMethodInfo ConstructConsMethodInfo(ConstraintLevel level, string className, MethodInfo method, string setName)
        {
            // GetCustomAttributes with a type argument returns an array of that attribute type,
            // empty when none, so these casts give arrays rather than null.
            ReferSetAttribute[] referSetAttrs = (method.GetCustomAttributes(typeof(ReferSetAttribute), false) as ReferSetAttribute[]);
            TriggerAttribute[] triggerAttrs = (method.GetCustomAttributes(typeof(TriggerAttribute), false) as TriggerAttribute[]);

            ProductCPVersionAttribute[] productCPVersionAttrs = (method.GetCustomAttributes(typeof(ProductCPVersionAttribute), false) as ProductCPVersionAttribute[]);
            ReleaseVersionAttribute[] releaseVersionAttrs = (method.GetCustomAttributes(typeof(ReleaseVersionAttribute), false) as ReleaseVersionAttribute[]);

            ConsExceptionAttribute[] consExceptionAttrs = (method.GetCustomAttributes(typeof(ConsExceptionAttribute), false) as ConsExceptionAttribute[]);

            // When the method carries product version attributes, a utility call may exclude it
            // entirely, in which case null is returned before anything is built.
            if (productCPVersionAttrs != null && productCPVersionAttrs.Length != 0)
            {
                //For remove constraint when Phoenix&bin2cps is for phoenix only.
                if (BL.Utility.PhoenixTempRemove.IsConsForPhoenixOnly(productCPVersionAttrs))
                {
                    return null;
                }

                //For remove constraint attribute for phoenix when Phoenix&bin2cps is for common.
                BL.Utility.PhoenixTempRemove.RemovePhonix(productCPVersionAttrs);
            }

            // Both lists stay null when the method has no ReferSetAttribute. For ReferSet A plus
            // ReferSet B marked Optional, setNames becomes [A, B] and reqSetNames [A].
            List<string> setNames = null;
            List<string> reqSetNames = null;

            if (referSetAttrs.Length != 0)
            {
                setNames = new List<string>();
                reqSetNames = new List<string>();

                foreach (var tmp in referSetAttrs)
                {
                    setNames.Add(tmp.SetName);
                    if (!tmp.Optional)
                    {
                        reqSetNames.Add(tmp.SetName);
                    }
                }
            }

            ConsMethodInfo consMethodInfo = new ConsMethodInfo(level, reqSetNames, setNames, method, className, setName);

            // Only the first ConsExceptionAttribute is used.
            if (consExceptionAttrs.Length != 0)
            {
                consMethodInfo.ConstraintExceptionType = consExceptionAttrs[0].Source;
            }

            // Each TriggerAttribute becomes a set/field pair; with none, TriggerNames is set to
            // null rather than an empty list.
            if (triggerAttrs.Length != 0)
            {
                IList<TriggerData> lstTriggerData = new List<TriggerData>();
                foreach (TriggerAttribute triggerAttr in triggerAttrs)
                {
                    TriggerData triggerData = new TriggerData(triggerAttr.SetName, triggerAttr.FieldName);
                    lstTriggerData.Add(triggerData);
                }

                consMethodInfo.TriggerNames = lstTriggerData;
            }
            else
            {
                consMethodInfo.TriggerNames = null;
            }

            // Version sections are recorded after the utility call above has processed the same
            // attribute array.
            if (productCPVersionAttrs != null && productCPVersionAttrs.Length != 0)
            {
                foreach (var version in productCPVersionAttrs)
                {
                    consMethodInfo.AddProductCPVersionSection(version.ProductCPVersoin);
                }
            }

            if (releaseVersionAttrs != null && releaseVersionAttrs.Length != 0)
            {
                foreach (var version in releaseVersionAttrs)
                {
                    consMethodInfo.AddReleaseVersionSection(version.ReleaseVersoin);
                }
            }

            return consMethodInfo;
        }

        /// <summary>
        /// Lists, for one set, every field where one of seven constraint types occurs more than
        /// once, one line per field and type. A field "Qty" with two Applicable entries yields "
        /// Qty  -Applicable". Unknown sets and sets without repeats give an empty list; other
        /// constraint types are never reported.
        /// </summary>
        public IList<String> RetrieveSplitLogicData(string setName)
        {
            IList<String> result = new List<string>();
            if (!dicSetFieldMethodMethodInfo.Keys.Contains(setName))
            {
                return result;
            }

            IDictionary<string, IList<KeyValuePair<string, ConsMethodInfo>>> dic = dicSetFieldMethodMethodInfo[setName];
            foreach (string fieldKey in dic.Keys)
            {
                IList<KeyValuePair<string, ConsMethodInfo>> lstConsMethodMapInfo = dic[fieldKey];
                if (lstConsMethodMapInfo.Count(t => t.Key == "Applicable") > 1)
                {
                    result.Add(string.Format(CultureInfo.InvariantCulture, " {0}  -{1}", fieldKey, "Applicable"));
                }
                if (lstConsMethodMapInfo.Count(t => t.Key == "Editable") > 1)
                {
                    result.Add(string.Format(CultureInfo.InvariantCulture, " {0}  -{1}", fieldKey, "Editable"));
                }
                if (lstConsMethodMapInfo.Count(t => t.Key == "Visible") > 1)
                {
                    result.Add(string.Format(CultureInfo.InvariantCulture, " {0}  -{1}", fieldKey, "Visible"));
                }
                if (lstConsMethodMapInfo.Count(t => t.Key == "Valid") > 1)
                {
                    result.Add(string.Format(CultureInfo.InvariantCulture, " {0}  -{1}", fieldKey, "Valid"));
                }
                if (lstConsMethodMapInfo.Count(t => t.Key == "Valid_ItemValue") > 1)
                {
                    result.Add(string.Format(CultureInfo.InvariantCulture, " {0}  -{1}", fieldKey, "Valid_ItemValue"));
                }
                if (lstConsMethodMapInfo.Count(t => t.Key == "Valid_PrependValue") > 1)
                {
                    result.Add(string.Format(CultureInfo.InvariantCulture, " {0}  -{1}", fieldKey, "Valid_PrependValue"));
                }
                if (lstConsMethodMapInfo.Count(t => t.Key == "SelRecord") > 1)
                {
                    result.Add(string.Format(CultureInfo.InvariantCulture, " {0}  -{1}", fieldKey, "SelRecord"));
                }
            }
            return result;
        }

        /// <summary>
        /// Flattens every entry of the set across all its fields; a method hosted on several fields
        /// appears once per host node, as separate clones. Empty when the set is unknown.
        /// </summary>
        public IList<ConsMethodInfo> RetrievePerSetDepMethodInfo(string setName)
        {
            IList<ConsMethodInfo> result = new List<ConsMethodInfo>();
            if (!dicSetFieldMethodMethodInfo.Keys.Contains(setName))
            {
                return result;
            }

            IDictionary<string, IList<KeyValuePair<string, ConsMethodInfo>>> dic = dicSetFieldMethodMethodInfo[setName];
            foreach (IList<KeyValuePair<string, ConsMethodInfo>> consMethodMaps in dic.Values)
            {
                foreach (KeyValuePair<string, ConsMethodInfo> consMethodMap in consMethodMaps)
                {
                    ConsMethodInfo consMethodInfo = consMethodMap.Value;
                    result.Add(consMethodInfo);
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up the base info by class simple name and method name, returning null when either
        /// is missing. Entries left out of the dependency map in TestCases mode are still found
        /// here.
        /// </summary>
        public ConsMethodInfo GetConsMethodInfo(string TestClass, string TestConstraint)
        {
            ConsMethodInfo consMethodInfo = null;
            if (dicClassMethodMethodInfo.Keys.Contains(TestClass))
            {
                IDictionary<string, ConsMethodInfo> dicInfo = dicClassMethodMethodInfo[TestClass];
                if (dicInfo.Keys.Contains(TestConstraint))
                {
                    consMethodInfo = dicInfo[TestConstraint];
                }
            }
            return consMethodInfo;
        }
    }
}
