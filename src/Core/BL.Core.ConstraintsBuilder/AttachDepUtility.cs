/*
 * Attaches constraint methods from the constraint map for the current PAC type to fields, records
 * and record sets, and checks each method against the delegate type its attribute expects.
 * AttachField, AttachRecord and AttachRecSet each look up entries keyed by a set name and an
 * attribute, and store the entries in the node's ConsData. Each entry then goes through the
 * node-level handler and, for fields, through a common handler and then a handler chosen by field
 * type. Before field constraints are attached, entries that carry release data are reduced to the
 * newest release not above the version given to the constructor. Wrong signatures, product-version
 * clashes and forbidden constraint levels raise exceptions, so attaching either fully passes or
 * throws.
 */
using BL.Core.Interface;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using Pritatro.CommonCPS.Server.EntityModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BL.Core.ConstraintsBuilder
{
    public class AttachDepUtility
    {
        /// <summary>
        /// PAC type that selects the constraint map for every lookup in this class.
        /// </summary>
        private Pritatro.CommonCPS.Server.CommonDBConstants.PACType curPac;
        /// <summary>
        /// Release version used for filtering. When it is null or empty,
        /// FilterCurrentReleaseVersionCons returns its input unchanged.
        /// </summary>
        private string curReleaseVersion;
        /// <summary>
        /// The version is optional, so an instance built without it attaches constraints without
        /// regard to their release data.
        /// </summary>
        public AttachDepUtility(Pritatro.CommonCPS.Server.CommonDBConstants.PACType pacType, string version = null)
        {
            curPac = pacType;
            curReleaseVersion = version;
        }

        /// <summary>
        /// Attaches the constraint methods registered for this field under its grandparent's name.
        /// If the field is ask-protected, the shared ask-protected constraints are added. The list
        /// is then filtered by release version, and the remaining entries are validated and
        /// attached.
        /// </summary>
        public void AttachField(BL.Core.Interface.IField field)
        {
            // Only fields whose full name contains the "[%d]" marker may be attached. Any other
            // field is rejected with an exception.
            if (!field.FullName.Contains("[%d]"))
            {
                throw new System.Exception("Attch on non default fields");
            }

            // The set name comes from two levels up, the field's parent's parent. A blank name
            // means there is nothing to look up, so the method returns without attaching.
            string setName = field.Parent.Parent.Name;

            //Read from map
            if (string.IsNullOrWhiteSpace(setName))
            {
                return;
            }

            // The map can return null when it has nothing for this set name and field name; the
            // null checks below allow for that.
            System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<string, ConsMethodInfo>> lstCons = BL.Core.ConstraintsBuilder.ConstraintMapManager.Instance.CurConstraingMap(curPac).RetreiveFieldConstraintMethods(setName, field.Name);

            if (field.IsAskProtected)
            {
                // Ask-protected constraints are stored under the generic IsASKProtected/Field key
                // pair, not under the field's own set and name.
                System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<string, ConsMethodInfo>> lstAskProConsWithMethod = BL.Core.ConstraintsBuilder.ConstraintMapManager.Instance.CurConstraingMap(curPac).RetreiveFieldConstraintMethods(CommonElements.IsASKProtected, CommonElements.Field);
                if (lstAskProConsWithMethod != null)
                {
                    if (lstCons == null)
                    {
                        lstCons = lstAskProConsWithMethod;
                    }
                    else
                    {
                        // ToList makes a new list, so the merge does not add entries to the list
                        // the map returned. Map entries come first and ask-protected entries
                        // follow them.
                        var lstMergedCons = lstCons.ToList();
                        lstMergedCons.AddRange(lstAskProConsWithMethod);
                        lstCons = lstMergedCons;
                    }
                }
            }

            // handles rel version before passing it along
            lstCons = FilterCurrentReleaseVersionCons(lstCons);

            // ConsData is set only when at least one constraint remains after filtering. A field
            // with none keeps whatever ConsData it already had.
            if ((lstCons != null) && lstCons.Count() > 0)
            {
                field.ConsData = lstCons;
                this.AttachFieldWithMethods(field, lstCons);
            }
        }

        /// <summary>
        /// Filter constrains by release version, if the constrain doesn't has release version info, it will pass through
        /// </summary>
        /// <param name="constrains"></param>
        public System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<string, ConsMethodInfo>> FilterCurrentReleaseVersionCons(System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<string, ConsMethodInfo>> constrains)
        {
            // With null input or no current release version there is nothing to filter, and the
            // same list instance is returned.
            if ((constrains == null) || string.IsNullOrEmpty(this.curReleaseVersion))
            {
                return constrains;
            }

            // Copies the list so that removals in FilterReleaseVersionCons never change the
            // caller's list, which may be the list held by the constraint map.
            constrains = constrains.ToList();
            // filter base constraints and behaviral constraints separately if needed
            bool foundBaseConsWithLVI = false;
            bool foundBehavioralConsWithLVI = false;
            // Collects, once per key, each attribute that has at least one entry with release
            // data. The base pass and the behavioral pass below share this one list.
            System.Collections.Generic.IList<string> lstProcessedAttributes = new System.Collections.Generic.List<string>();
            foreach (var consPair in constrains)
            {
                // release version check, filters by the release version
                if (consPair.Value.LstReleaseVersion != null)
                {
                    // Levels up to and including StaticFixed count as base constraints, and higher
                    // levels count as behavioral. The two groups are filtered separately.
                    if (consPair.Value.ConstraintLevel <= ConstraintLevel.StaticFixed)
                    {
                        foundBaseConsWithLVI = true;
                        if (!lstProcessedAttributes.Contains(consPair.Key))
                        {
                            lstProcessedAttributes.Add(consPair.Key);
                        }
                    }
                    else
                    {
                        foundBehavioralConsWithLVI = true;
                        if (!lstProcessedAttributes.Contains(consPair.Key))
                        {
                            lstProcessedAttributes.Add(consPair.Key);
                        }
                    }
                }
            }

            // Example: the current release is R3, and attribute Min has base entries at R1 and R2
            // plus one entry without release data. The base pass keeps only the R2 entry, because
            // the other two do not match the newest qualifying release.
            if (foundBaseConsWithLVI)
            {
                constrains = FilterReleaseVersionCons(constrains, lstProcessedAttributes, true);
            }

            // Because the attribute list is shared, this pass also visits attributes whose
            // versioned entries were all base-level. In that case no behavioral entry qualifies,
            // the latest release is null, and behavioral entries without release data compare
            // equal to null and are kept.
            if (foundBehavioralConsWithLVI)
            {
                constrains = FilterReleaseVersionCons(constrains, lstProcessedAttributes, false);
            }

            return constrains;
        }

        /// <summary>
        /// For each listed attribute, keeps only those entries in the chosen level group whose
        /// release equals the newest release not above the current one. setLevel true selects
        /// levels up to StaticFixed, and false selects the higher ones. Entries of other attributes
        /// or of the other group are left alone.
        /// </summary>
        private System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<string, ConsMethodInfo>> FilterReleaseVersionCons(System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<string, ConsMethodInfo>> constrains, System.Collections.Generic.IList<string> consAttributes, bool setLevel)
        {
            if (constrains == null || consAttributes.Count == 0 || string.IsNullOrEmpty(this.curReleaseVersion))
            {
                return constrains;
            }

            foreach (string attri in consAttributes)
            {
                // finds the cons with the same attribute, and has LVI and with given level
                var methodCons = constrains.Where(item => (item.Key == attri) && (setLevel ? item.Value.ConstraintLevel <= ConstraintLevel.StaticFixed : item.Value.ConstraintLevel > ConstraintLevel.StaticFixed)).ToList();

                // finds the latest lower than the given release version
                string latestMethodRelease = FindMethodConsLatestReleaseVersion(methodCons);

                // mark invalid release version constraints for deletion
                foreach (var methodCon in methodCons)
                {
                    // An entry without release data compares as null, so it survives only when no
                    // versioned entry qualified. If every versioned entry is newer than the
                    // current release, the latest release is null and every versioned entry in the
                    // group is removed.
                    if (!string.Equals(methodCon.Value.LstReleaseVersion != null ? methodCon.Value.LstReleaseVersion.ReleaseVersion : null, latestMethodRelease))
                    {
                        // Removing here is possible because methodCons is a separate list, so the
                        // loop never enumerates the list it changes. The constrains list is the
                        // copy made in FilterCurrentReleaseVersionCons.
                        constrains.Remove(methodCon);
                    }
                }
            }

            return constrains;
        }

        /// <summary>
        /// Returns the greatest release version that is not above the current one, comparing
        /// ordinally and ignoring case, or null when no entry qualifies. Example: with current R3
        /// and entries R1, R4, R2, R1 is taken first, R4 is skipped as above R3, and R2 replaces
        /// R1, so the result is R2.
        /// </summary>
        private string FindMethodConsLatestReleaseVersion(IList<KeyValuePair<string, ConsMethodInfo>> methodCons)
        {            
            string latestReleaseVersion = null;
            for (int i = 0; i < methodCons.Count; i++)            
            {
                // release version check, filters by the release version
                if (methodCons[i].Value.LstReleaseVersion != null)
                {
                    if (string.Compare(methodCons[i].Value.LstReleaseVersion.ReleaseVersion, this.curReleaseVersion, StringComparison.OrdinalIgnoreCase) <= 0)
                    {
                        if (latestReleaseVersion == null)
                        {
                            latestReleaseVersion = methodCons[i].Value.LstReleaseVersion.ReleaseVersion;
                        }
                        else if (string.Compare(methodCons[i].Value.LstReleaseVersion.ReleaseVersion, latestReleaseVersion, StringComparison.OrdinalIgnoreCase) > 0)
                        {
                            latestReleaseVersion = methodCons[i].Value.LstReleaseVersion.ReleaseVersion;
                        }

                        // An exact, case-sensitive match with the current release is the highest
                        // value that can still qualify, so the scan stops early.
                        if (latestReleaseVersion == this.curReleaseVersion)
                        {
                            // no need to check further, already found the highest priority
                            break;
                        }
                    }
                }
            }
            return latestReleaseVersion;
        }

        /// <summary>
        /// Validates and attaches each constraint in turn. Node-level attributes are handled first,
        /// then attributes common to all fields (typed by the field's value type), then attributes
        /// specific to the field type. An entry that no handler recognises makes the whole call
        /// throw BC2009.
        /// </summary>
        private void AttachFieldWithMethods(BL.Core.Interface.IField field, IList<KeyValuePair<string, ConsMethodInfo>> lstConMethods)
        {
            if ((lstConMethods == null) || lstConMethods.Count == 0)
            {
                return;
            }

            // Sorts by the ConsMethodInfo values themselves, so the processing order follows that
            // type's own comparison rather than the order of the map.
            lstConMethods = lstConMethods.OrderBy(f => f.Value).ToList();

            foreach (var conMethod in lstConMethods)
            {
                // A node-level attribute is settled by the node handler and never reaches the
                // field-type handlers.
                if (this.AttachForBLNodeConAttribute(field, conMethod.Key, conMethod.Value))
                {
                    continue;
                }

                bool attached = false;
                // The type tests run in this order and the first match wins. A field that matches
                // none of these interfaces leaves attached false, and its first non-node attribute
                // causes the exception below.
                if (field is IBoolField)
                {
                    // The generic argument sets the value type that the Default, ValueMask,
                    // PreCheck4SetValue and ValueConverterToSetValue delegates must use.
                    attached = this.AttachForCommonFieldConAttribute<bool>(field, conMethod.Key, conMethod.Value);
                    if (!attached)
                    {
                        // The bool handler recognises no attributes, so a bool field accepts only
                        // node-level and common attributes.
                        attached = this.AttachForBoolFieldConAttribute(field, conMethod.Key, conMethod.Value);
                    }
                }
                else if (field is IIntegerField)
                {
                    attached = this.AttachForCommonFieldConAttribute<int>(field, conMethod.Key, conMethod.Value);
                    if (!attached)
                    {
                        attached = this.AttachForNumericFieldConAttributeInternal<int>(field, conMethod.Key, conMethod.Value);
                    }
                }
                else if (field is IDecimalField)
                {
                    attached = this.AttachForCommonFieldConAttribute<decimal>(field, conMethod.Key, conMethod.Value);
                    if (!attached)
                    {
                        attached = this.AttachForNumericFieldConAttributeInternal<decimal>(field, conMethod.Key, conMethod.Value);
                    }
                }
                else if (field is IListField)
                {
                    // List and reference fields use string as their value type for the common
                    // attributes.
                    attached = this.AttachForCommonFieldConAttribute<string>(field, conMethod.Key, conMethod.Value);
                    if (!attached)
                    {
                        attached = this.AttachForListFieldConAttribute(field, conMethod.Key, conMethod.Value);
                    }
                }
                else if (field is IRefField)
                {
                    attached = this.AttachForCommonFieldConAttribute<string>(field, conMethod.Key, conMethod.Value);
                    if (!attached)
                    {
                        attached = this.AttachForReferFieldConAttribute(field, conMethod.Key, conMethod.Value);
                    }
                }
                else if (field is IStrField)
                {
                    attached = this.AttachForCommonFieldConAttribute<string>(field, conMethod.Key, conMethod.Value);
                    if (!attached)
                    {
                        attached = this.AttachForStringFieldConAttribute(field, conMethod.Key, conMethod.Value);
                    }
                }

                if (!attached)
                {
                    // Reached when no handler for this field's type accepts the attribute key.
                    throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, " [ConsChecking - BC2009] {0}: Invalid delegation definition", conMethod.Value.MethodInfo));
                }
            }
        }

        /// <summary>
        /// Attaches the Record-level constraints registered under the name of the record's parent
        /// set. A null record is ignored.
        /// </summary>
        public void AttachRecord(IRecord record)
        {
            if (record == null)
            {
                return;
            }

            string setName = record.Parent.Name;
            // The lookup key is the parent set's name paired with the Record attribute. Unlike
            // fields, records get no release-version filtering.
            System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<string, ConsMethodInfo>> lstCons = BL.Core.ConstraintsBuilder.ConstraintMapManager.Instance.CurConstraingMap(curPac).RetreiveFieldConstraintMethods(setName, CommonElements.Record);
            if ((lstCons != null) && lstCons.Count() > 0)
            {
                record.ConsData = lstCons;
                foreach (var conMethod in lstCons)
                {
                    var method = conMethod.Value;
                    if (this.AttachForBLNodeConAttribute(record, conMethod.Key, method))
                    {
                        continue;
                    }

                    // Attributes other than Valid, ValidAll and ActiveValueSetter (and the
                    // node-level ones above) are kept in ConsData but get no check here.
                    switch (conMethod.Key)
                    {
                        case CommonElements.Valid:
                            if (!IsConMatchDelegation(typeof(ConState), method, true))
                            {
                                continue;
                            }

                            // Checks the method against constraints already in ConValid for
                            // product-version clashes. Dependent sets are registered only when the
                            // constraint level is StaticFixed or higher.
                            this.CheckIfMultipleCons(record, record.ConValid, method);
                            AttachSensitiveDepSets(record, method);
                            break;
                        case CommonElements.ValidAll:
                            // A matching ValidAll method triggers ValidateAllCons_Initialize on
                            // the record through its INodeInternal interface.
                            if (!IsConMatchDelegation(typeof(ConValidAllInOne), method, true))
                            {
                                continue;
                            }

                            (record as INodeInternal).ValidateAllCons_Initialize();
                            break;
                        case CommonElements.ActiveValueSetter:
                            if (!IsConMatchDelegation(typeof(ConActiveValueSetter), method, true))
                            {
                                continue;
                            }

                            // Checks the ActiveValueSetter against the record's current single
                            // setter slot. CheckIfForSingleCons describes the one case that
                            // throws.
                            this.CheckIfForSingleCons(record.ConActiveValueSetter, method);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the RecSet constraints for the set and then attaches the set's default record,
        /// so one call covers both levels.
        /// </summary>
        public void AttachRecSet(IRecSet set)
        {
            if (set == null)
            {
                return;
            }

            // delegation for Set type = Record
            // it could be record driven or nature of record. So we need build constraints for the set.
            var recSetCons = ConstraintMapManager.Instance.CurConstraingMap(curPac).RetreiveFieldConstraintMethods(set.Name, CommonElements.RecSet);
            // Constraints keyed by the set's own name are rejected, because set-level constraints
            // must use the RecSet attribute.
            var recCons = ConstraintMapManager.Instance.CurConstraingMap(curPac).RetreiveFieldConstraintMethods(set.Name, set.Name);
            if ((recCons != null) && recCons.Count > 0)
            {
                throw new System.Exception("RecSet constraints shall use Attr.RecSet");
            }

            if ((recSetCons != null) && recSetCons.Count() > 0)
            {
                set.ConsData = recSetCons;

                foreach (var conMethodInfo in recSetCons)
                {
                    var method = conMethodInfo.Value;
                    if (this.AttachForBLNodeConAttribute(set, conMethodInfo.Key, method))
                    {
                        continue;
                    }
                    // The return value is ignored, so an unrecognised RecSet attribute passes
                    // without error, unlike an unrecognised field attribute.
                    this.AttachForRecSetConAttribute(set, conMethodInfo.Key, method);
                }
            }

            // attach record for set becoz record is bb of the set
            IRecord record = (set as IRecSetInternal).DefRecord;
            // Runs even when the set has no constraints of its own. AttachRecord returns quietly
            // if DefRecord is null.
            this.AttachRecord(record);
        }
        
        /// <summary>
        /// Handles the attributes any node can carry: Applicable, Visible and PackPBAUsed. It
        /// returns true for these once the signature check passes, so callers skip their own
        /// handlers. Any other attribute returns false.
        /// </summary>
        private bool AttachForBLNodeConAttribute(INode node, string attr, ConsMethodInfo conMethod)
        {
            switch (attr)
            {
                case CommonElements.Applicable:
                    if (IsConMatchDelegation(typeof(ConState), conMethod, true))
                    {
                        this.CheckIfMultipleCons(node, node.ConApplicable, conMethod);
                    }
                    break;
                case CommonElements.Visible:
                    if (IsConMatchDelegation(typeof(ConState), conMethod, true))
                    {
                        this.CheckIfMultipleCons(node, node.ConVisible, conMethod);
                    }
                    break;
                case CommonElements.PackPBAUsed:
                    // PackPBAUsed is only checked for a ConState signature; nothing is registered
                    // for it.
                    IsConMatchDelegation(typeof(ConState), conMethod, true);
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Throws when consMethod would apply in the same product version as a constraint already
        /// in cons. Methods with the same name are skipped. Two constraints without product-version
        /// data clash with BC2008, and two with data clash with BC2011 when any section shares both
        /// product and start version. A constraint with data never clashes with one without it.
        /// </summary>
        private void CheckIfMultipleCons(INode attachNode, IList<ConsMethodInfo> cons, ConsMethodInfo consMethod)
        {
            // Methods that return bool are exempt from the clash check.
            if (consMethod.MethodInfo.ReturnType == typeof(bool))
            {
                return;
            }

            foreach (ConsMethodInfo methodInfo in cons)
            {
                if (methodInfo.MethodName == consMethod.MethodName)
                {
                    continue;
                }

                if (methodInfo.LstProductCPVersion == null && consMethod.LstProductCPVersion == null)
                {
                    throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, " [ConsChecking - BC2008] Two constraints will in same Product Version    {0}---   {1}", methodInfo.MethodName, consMethod.MethodInfo));
                }

                if (methodInfo.LstProductCPVersion != null && consMethod.LstProductCPVersion != null)
                {
                    foreach (ProductCPVersionSection productCP in consMethod.LstProductCPVersion)
                    {
                        // Example: if both constraints have a section (P, 1.0), this throws.
                        // Sections (P, 1.0) and (P, 2.0) do not clash, because only product and
                        // start version are compared.
                        if (methodInfo.LstProductCPVersion.SingleOrDefault((item) => (item.Product == productCP.Product) && (item.StartVersion == productCP.StartVersion)) != null)
                        {
                            throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, " [ConsChecking - BC2011] Two constraints will in same Product Version    {0}---   {1}", methodInfo.MethodName, consMethod.MethodInfo));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Throws only when no constraint is attached yet and the new one has a non-null but empty
        /// product-version list. Every other combination passes.
        /// </summary>
        private void CheckIfForSingleCons(ConsMethodInfo cons, ConsMethodInfo consMethod)
        {
            if ((cons == null) && consMethod.LstProductCPVersion != null && consMethod.LstProductCPVersion.Count == 0)
            {
                throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, " [ConsChecking - BC2011] Document Error, {0} is not  attached", consMethod.MethodName));
            }
        }

        /// <summary>
        /// Validates the RecSet-level attributes MaxNum, MinNum and ActiveValueSetter, and returns
        /// false for any other key.
        /// </summary>
        public bool AttachForRecSetConAttribute(IRecSet set, string attr, ConsMethodInfo conMethod)
        {
            switch (attr)
            {
                case CommonElements.MaxNum:
                    this.CheckIfForSingleCons(set.ConMaxNumConstraint, conMethod);
                    break;
                case CommonElements.MinNum:
                    this.CheckIfForSingleCons(set.ConMinNumConstraint, conMethod);
                    break;
                case CommonElements.ActiveValueSetter:
                    // ActiveValueSetter is checked only for DBRecord sets. For other set types the
                    // entry is accepted without checks.
                    if (set.RecSetType == SetType.DBRecord)
                    {
                        if (IsConMatchDelegation(typeof(ConActiveValueSetter), conMethod, true))
                        {
                            this.CheckIfForSingleCons((set as ISet).ConActiveValueSetter, conMethod);
                        }
                        // This runs after the signature and slot checks, so an active value setter
                        // on a DBRecord set that has any product-version section throws.
                        if ((conMethod.LstProductCPVersion != null) && (conMethod.LstProductCPVersion.Count > 0))
                        {
                            throw new System.InvalidOperationException("Active Value setter shall not ProductCPVersion sensitive");
                        }
                    }
                    break;
                default:
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Handles attributes shared by all field types. V is the field's value type and decides
        /// which generic delegate signature the Default, ValueMask, PreCheck4SetValue and
        /// ValueConverterToSetValue attributes must match. Returns false for unknown attributes so
        /// the type-specific handler can try them.
        /// </summary>
        private bool AttachForCommonFieldConAttribute<V>(BL.Core.Interface.IField field, string attr, ConsMethodInfo conMethod)
        {
            switch (attr)
            {
                case CommonElements.Valid:
                    if (IsConMatchDelegation(typeof(ConState), conMethod, true))
                    {
                        // Valid is refused for list and reference fields, which have their own
                        // item-level validity attributes in the handlers below.
                        if (field is IListField || field is IRefField)
                        {
                            throw new System.InvalidOperationException("Valid cons shall not apply for list or refer field");
                        }

                        this.CheckIfMultipleCons(field, field.ConValid, conMethod);
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                case CommonElements.ValidAll:
                    // This check comes before the signature check, so ValidAll on a list or
                    // reference field throws even when the method matches.
                    if ((field is IRefField) || (field is IListField))
                    {
                        throw new System.InvalidOperationException("not supported yet");
                    }
                    if (IsConMatchDelegation(typeof(ConValidAllInOne), conMethod, true))
                    {
                        (field as INodeInternal).ValidateAllCons_Initialize();
                    }
                    break;
                case CommonElements.Editable:
                    if (IsConMatchDelegation(typeof(ConState), conMethod, true))
                    {
                        this.CheckIfMultipleCons(field, field.ConEditable, conMethod);
                    }
                    break;
                case CommonElements.WeakTypeTieredOut:
                    if (IsConMatchDelegation(typeof(ConValidateItem<string>), conMethod, true))
                    {
                        this.CheckIfForSingleCons(field.ConWeakTypeTieredOut, conMethod);
                        // A weak-type tiered-out constraint must be at level StaticFixed or lower
                        // once its signature and slot checks pass.
                        if (conMethod.ConstraintLevel > ConstraintLevel.StaticFixed)
                        {
                            throw new System.InvalidOperationException("Weak type Tiered Out must be static fixed data");
                        }
                    }
                    break;
                case CommonElements.Default:
                    if (IsConMatchDelegation(typeof(ConProperty<V>), conMethod, true))
                    {
                        this.CheckIfForSingleCons(field.ConDefaultValue, conMethod);
                    }
                    break;
                case CommonElements.ValueMask:
                    if (IsConMatchDelegation(typeof(ConProperty<V>), conMethod, true))
                    {
                        this.CheckIfForSingleCons(field.ConValueMask, conMethod);
                    }
                    break;
                case CommonElements.PreCheck4SetValue:
                    // Checks without throwing, so either a V-typed or an object-typed pre-check
                    // delegate is accepted. It throws only when both fail.
                    if (!IsConMatchDelegation(typeof(ConPreCheckValue<V>), conMethod, false) && !IsConMatchDelegation(typeof(ConPreCheckValue<object>), conMethod, false))
                    {
                        throw new System.InvalidOperationException("Cons mismatch");
                    }
                    this.CheckIfMultipleCons(field, field.ConPreCheck4SetValue, conMethod);                    
                    break;
                case CommonElements.ValueConverterToSetValue:
                    if (IsConMatchDelegation(typeof(ConValueConvertBack<V>), conMethod, true))
                    {
                        this.CheckIfForSingleCons(field.ConValueConvertBack, conMethod);
                    }
                    // Separate from the slot check: a value converter above StaticFixed always
                    // throws BC1011.
                    if (conMethod.ConstraintLevel > ConstraintLevel.StaticFixed)
                    {
                        throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, " [ConsChecking - BC1011] {0} is cross top set value convertor", conMethod.MethodName));
                    }
                    break;
                case CommonElements.PassiveValueSetter:
                    if (IsConMatchDelegation(typeof(ConPassiveValueSetter), conMethod, true))
                    {
                        // For a non-virtual field, an enforced passive setter may not carry
                        // product-version sections.
                        if (!field.IsVirtual && conMethod.LstProductCPVersion != null && conMethod.LstProductCPVersion.Count > 0 && conMethod.Enforced)
                        {
                            throw new System.InvalidOperationException("Non-Virtual field's Passive value setter with Product CP Version data");
                        }

                        // An enforced passive setter above StaticFixed on a non-virtual field
                        // throws BC1011 unless its exception flags include
                        // CrossTopSetValueConvertorNonVirtualFieldConsAllowed.
                        if ((conMethod.ConstraintLevel > ConstraintLevel.StaticFixed) && !field.IsVirtual && ((conMethod.ConstraintExceptionType & ConstraintExceptionType.CrossTopSetValueConvertorNonVirtualFieldConsAllowed) == ConstraintExceptionType.NONE) && conMethod.Enforced)
                        {
                            throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, " [ConsChecking - BC1011] {0} is cross top set value setter", conMethod.MethodName));
                        }

                        this.CheckIfForSingleCons(field.ConPassiveValueSetter, conMethod);
                    }
                    break;
                default:
                    return false;
            }

            return true;
        }
        private bool AttachForBoolFieldConAttribute(BL.Core.Interface.IField field, string attr, ConsMethodInfo conMethod)
        {
            return false;
        }
        /// <summary>
        /// Handles Min, Max, Step and RangeSection for integer and decimal fields, with V as the
        /// numeric type. Each matching method registers its dependent sets, and Step is also
        /// limited to a single slot. RangeSection expects a property returning a jagged array of V.
        /// </summary>
        private bool AttachForNumericFieldConAttributeInternal<V>(BL.Core.Interface.IField field, string attr, ConsMethodInfo conMethod)
        {
            BL.Core.Interface.INumericField rawField = field as BL.Core.Interface.INumericField;
            switch (attr)
            {
                case CommonElements.Min:
                    if (IsConMatchDelegation(typeof(ConProperty<V>), conMethod, true))
                    {
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                case CommonElements.Max:
                    if (IsConMatchDelegation(typeof(ConProperty<V>), conMethod, true))
                    {
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                case CommonElements.Step:
                    if (IsConMatchDelegation(typeof(ConProperty<V>), conMethod, true))
                    {
                        this.CheckIfForSingleCons(rawField.ConStepConstraint, conMethod);
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                case CommonElements.RangeSection:
                    if (IsConMatchDelegation(typeof(ConProperty<V[][]>), conMethod, true))
                    {
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                default:
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Recognises only Valid_ItemValue for list fields. Item validators take string items and
        /// must not clash by product version.
        /// </summary>
        private bool AttachForListFieldConAttribute(BL.Core.Interface.IField field, string attr, ConsMethodInfo conMethod)
        {
            BL.Core.Interface.IListField rawField = field as BL.Core.Interface.IListField;
            switch (attr)
            {
                case CommonElements.Valid_ItemValue:
                    if (IsConMatchDelegation(typeof(ConValidateItem<string>), conMethod, true))
                    {
                        this.CheckIfMultipleCons(field, rawField.ConValidChoiceItemValue, conMethod);
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                default:
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Reference fields accept Valid_Record (a validator over records), Valid_PrependValue (a
        /// validator over strings) and RefeSetTypeList (a property returning a list of strings).
        /// Each of these registers its dependent sets.
        /// </summary>
        private bool AttachForReferFieldConAttribute(BL.Core.Interface.IField field, string attr, ConsMethodInfo conMethod)
        {
            BL.Core.Interface.IRefField rawField = field as BL.Core.Interface.IRefField;
            switch (attr)
            {
                case CommonElements.Valid_Record:
                    if (IsConMatchDelegation(typeof(ConValidateItem<BL.Core.Interface.IRecord>), conMethod, true))
                    {
                        this.CheckIfMultipleCons(rawField, rawField.ConValidSelRecord, conMethod);
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                case CommonElements.Valid_PrependValue:
                    if (IsConMatchDelegation(typeof(ConValidateItem<string>), conMethod, true))
                    {
                        this.CheckIfMultipleCons(rawField, rawField.ConValidPrependValue, conMethod);
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                case CommonElements.RefeSetTypeList:
                    if (IsConMatchDelegation(typeof(ConProperty<System.Collections.Generic.IList<string>>), conMethod, true))
                    {
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                default:
                    return false;
            }

            return true;
        }
        /// <summary>
        /// String fields accept MaxLength as an int property, limited to one slot.
        /// </summary>
        private bool AttachForStringFieldConAttribute(BL.Core.Interface.IField field, string attr, ConsMethodInfo conMethod)
        {
            BL.Core.Interface.IStrField rawField = field as BL.Core.Interface.IStrField;
            switch (attr)
            {
                case CommonElements.MaxLength:
                    if (IsConMatchDelegation(typeof(ConProperty<int>), conMethod, true))
                    {
                        this.CheckIfForSingleCons(rawField.ConMaxLengthConstraint, conMethod);
                        this.AttachSensitiveDepSets(field, conMethod);
                    }
                    break;
                default:
                    return false;
            }

            return true;
        }
		/// <summary>
        /// Attach SensitiveDepSets
        /// </summary>
        private void AttachSensitiveDepSets(INode node, ConsMethodInfo conMethod)
        {
            // Dependent sets are registered only for constraints at level StaticFixed or above;
            // lower levels add nothing to the node.
            if (conMethod.ConstraintLevel >= ConstraintLevel.StaticFixed)
            {
                node.AddSensitiveSet(conMethod.LstDepSets);
            }
        }

        private string getSetName(BL.Core.Interface.INode node)
        {
            if (node.Parent == null)
            {
                return string.Empty;
            }

            if (node.Parent is BL.Core.Interface.IRecSet)
            {
                return node.Parent.Name;
            }

            return getSetName(node.Parent);
        }

        /// <summary>
        /// CreateDelegate with throwOnBindFailure set to false returns null instead of throwing
        /// when the method's signature does not fit the delegate type, so the result is a plain
        /// match test. With bThrowException set, a mismatch throws BC2009 with the method name.
        /// </summary>
        private bool IsConMatchDelegation(Type conDelegation, ConsMethodInfo conMethodInfo, bool bThrowException = true)
        {
            bool ret = Delegate.CreateDelegate(conDelegation, conMethodInfo.MethodInfo, false) != null;
            if (!ret)
            {
                if (bThrowException)
                {
                    throw new System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, " [ConsChecking - BC2009] {0}: Invalid delegation definition", conMethodInfo.MethodName));
                }
            }
            return ret;
        }
    }
}
