/*
 * Contract for the constraint lookup tables: Initialize fills them from assemblies, after which
 * the retrieval methods query by set, field or class; the set/field map is exposed read-only here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BL.Core.Interface;

namespace BL.Core.ConstraintsBuilder
{
    public interface IConstraintMap
    {
        IList<KeyValuePair<string, ConsMethodInfo>> RetreiveFieldConstraintMethods(string setName, string fieldName);
        void Initialize(List<Assembly> assemblies);
        IList<String> RetrieveSplitLogicData(string setName);
        ConsMethodInfo GetConsMethodInfo(string TestClass, string TestConstraint);
        IList<ConsMethodInfo> RetrievePerSetDepMethodInfo(string setName);

        IDictionary<string, IDictionary<string, IList<KeyValuePair<string, ConsMethodInfo>>>> DicSetFieldMethodMethodInfo{get;}
    }
}
