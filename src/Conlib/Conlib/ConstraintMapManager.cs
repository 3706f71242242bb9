/*
 * Lazily builds and caches one constraint map per PACType, keyed by the enum's string name and
 * built from that type's constraint assemblies followed by the common ones. Callers reach it
 * through the Instance singleton and then CurConstraingMap, which holds a static lock while
 * looking up or building, so each type's map is built once unless building fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Pritatro.CommonCPS.Server.CommonDBConstants;
using BL.RFHooks;

namespace BL.Core.ConstraintsBuilder
{
    public class ConstraintMapManager
    {
        private static ConstraintMapManager _conManager;
        public static ConstraintMapManager Instance
        {
            get
            {
                if (_conManager == null)
                {
                    _conManager = new ConstraintMapManager();
                }
                return ConstraintMapManager._conManager;
            }
        }

        private IList<KeyValuePair<string, IConstraintMap>> cacheConstraintMapList = new List<KeyValuePair<string, IConstraintMap>>();
        public IConstraintMap CurConstraingMap(PACType pacType)
        {
            lock (lockObj)
            {
                string pacTypeStr = pacType.ToString();
                var maps = cacheConstraintMapList.FirstOrDefault(t => t.Key == pacTypeStr);
                // A missing key gives the default pair, whose Value is null, and that triggers the
                // build.
                if (maps.Value == null)
                {
                    GenerateDependencyMap(pacType);
                    maps = cacheConstraintMapList.FirstOrDefault(t => t.Key == pacTypeStr);
                }
                return maps.Value;
            }
        }

        private void GenerateDependencyMap(PACType pacType)
        {
            string pacTypeStr = pacType.ToString();
            var repositoryManager = RFHandlerFactory.Instance().GetRepositoryManager(pacType);

            List<Assembly> lstAssembly = repositoryManager.GetConstraintAssemblies();
            lstAssembly.AddRange(RFHandlerFactory.Instance().GetCommonRepositoryManager().GetConstraintAssemblies());

            IConstraintMap consMap = new ConstraintMap();
            consMap.Initialize(lstAssembly);
            // Cached only after Initialize succeeds; if it throws, nothing is stored and the next
            // call tries again.
            cacheConstraintMapList.Add(new KeyValuePair<string, IConstraintMap>(pacTypeStr, consMap));
        }

        static object lockObj = new Object();
    }
}
