/*
 * Describes one assembly by its name, visibility, PE kind, target machine, module file, framework
 * flag and load time, and keeps a list of other AssemblyInformation entries that reference it.
 * Both GetReferencingAssemblyInfo overloads search that list by assembly full name; the second
 * passes its argument's Name to the first.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Pelrorix.Utils
{
    public class AssemblyInformation
    {
        private AssemblyName m_name;
        public AssemblyName Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Starts empty and can be replaced whole through the setter; lookups see whichever list is
        /// current.
        /// </summary>
        private List<AssemblyInformation> m_referencingAssemblies = new List<AssemblyInformation>();

        public List<AssemblyInformation> ReferencingAssemblies
        {
            get { return m_referencingAssemblies; }
            set { m_referencingAssemblies = value; }
        }

        private VisibilityType m_visibility;

        public VisibilityType Visibility
        {
            get { return m_visibility; }
            set { m_visibility = value; }
        }

        /// <summary>
        /// Nullable, so null means the PE kind was never set rather than some default flag value.
        /// </summary>
        private PortableExecutableKinds? m_peKind;

        public PortableExecutableKinds? PEKind
        {
            get { return m_peKind; }
            set { m_peKind = value; }
        }

        private System.Reflection.ImageFileMachine? m_targetPlatforms;

        public System.Reflection.ImageFileMachine? TargetPlatforms
        {
            get { return m_targetPlatforms; }
            set { m_targetPlatforms = value; }
        }

        private string m_moduleFile;

        public string ModuleFile
        {
            get { return m_moduleFile; }
            set { m_moduleFile = value; }
        }

        private bool m_isFrameworkAssembly;

        public bool IsFrameworkAssembly
        {
            get { return m_isFrameworkAssembly; }
            set { m_isFrameworkAssembly = value; }
        }

        private long m_loadTimeMS;

        public long LoadTimeMS
        {
            get { return m_loadTimeMS; }
            set { m_loadTimeMS = value; }
        }

        public AssemblyInformation GetReferencingAssemblyInfo(AssemblyName name)
        {
            foreach (AssemblyInformation ai in m_referencingAssemblies)
            {
                // Ordinal string equality on FullName, so names that differ in version, culture or
                // public key token do not match; with duplicates, the first wins.
                if (ai.Name.FullName == name.FullName)
                    return ai;
            }
            // Reached when nothing matches, including when the list is empty.
            return null;
        }

        public AssemblyInformation GetReferencingAssemblyInfo(AssemblyInformation referencingInfo)
        {
            return this.GetReferencingAssemblyInfo(referencingInfo.Name);
        }
    }
}
