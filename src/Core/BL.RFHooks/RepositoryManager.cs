/*
 * Loads the assemblies of one constraint repository, found by file name pattern in the
 * application's base folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace BL.RFHooks
{
    // The repository of a name: the assembly files <name>.Constraints*.dll in the program's base folder.
    public class RepositoryManager
    {
        private readonly string name;

        public RepositoryManager(string name)
        {
            this.name = name;
        }

        public List<Assembly> GetConstraintAssemblies()
        {
            List<Assembly> assemblies = new List<Assembly>();
            // The pattern matches e.g. "Standard.Constraints.dll" and
            // "Standard.Constraints.Extra.dll"; no match gives an empty list, and file order is
            // not sorted here.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, this.name + ".Constraints*.dll"))
            {
                // A matched file that is not a loadable assembly throws, so the whole call fails
                // rather than returning the others.
                assemblies.Add(Assembly.LoadFrom(file));
            }
            return assemblies;
        }
    }
}
