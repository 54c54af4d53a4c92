using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using DependsNet;

namespace Pelrorix.Utils
{
    public enum VisibilityType
    {
        Shared,
        Private
    }

	/// <summary>
	/// The returned list is the same instance on every call and is cleared at the start of the next
	/// one.
	/// </summary>
	public class DependencyLister
	{
        private List<AssemblyInformation> m_assemblies = new List<AssemblyInformation>();

        /// <summary>
        /// Lists only the direct references of the module, without the module itself.
        /// </summary>
        public List<AssemblyInformation> GetTopLevelDependentAssemblies(string module)
        {
            // The referenced assemblies' own dependencies are not loaded, but m_modulePath is
            // still needed by TryLoadAssembly's fallback when filling in each entry's details.
            m_modulePath = Path.GetDirectoryName(module);

            // Load this assembly in the reflection-only context
            Assembly assembly = Assembly.ReflectionOnlyLoadFrom(module);

            // Clear the list and get its assembly dependencies
            m_assemblies.Clear();
            FillDependentAssemblies(assembly, true);

            return m_assemblies;
        }

        public List<AssemblyInformation> GetDependentAssemblies(string module)
        {
            // Save module path
            m_modulePath = Path.GetDirectoryName(module);

            // Load this assembly in the reflection-only context
            Assembly assembly = Assembly.ReflectionOnlyLoadFrom(module);

            // Clear the list and get its assembly dependencies
            m_assemblies.Clear();

            // The module goes in first so that a reference back to it is found by name and not
            // added twice.
            AssemblyInformation aiSelf = CreateAssemblyInformation(assembly.GetName());
            m_assemblies.Add(aiSelf);

            FillDependentAssemblies(assembly, false);

            return m_assemblies;
        }

        private AssemblyInformation CreateAssemblyInformation(AssemblyName assemblyName)
        {
            AssemblyInformation ai = new AssemblyInformation();
            ai.Name = assemblyName;
            ai.Visibility = GetAssemblyVisibility(ai.Name);
            SetAssemblyInformation(ai);
            return ai;
        }

        /// <summary>
        /// Each assembly is added to the list before recursing into it, so reference cycles and
        /// shared dependencies are walked only once.
        /// </summary>
        private void FillDependentAssemblies(Assembly assembly, bool onlyTopLevel)
        {
            // The parent is recorded by its AssemblyName only; the referenced entry stores it as a
            // referencing assembly.
            AssemblyInformation parentAI = new AssemblyInformation();
            parentAI.Name = assembly.GetName();

            AssemblyName[] names = assembly.GetReferencedAssemblies();
            foreach (AssemblyName name in names)
            {
                // Get assembly info, if already in the list or create a new one
                AssemblyInformation ai = GetAssemblyInfoFromList(name);
                if (ai == null)
                {
                    ai = CreateAssemblyInformation(name);
                    m_assemblies.Add(ai);

                    // Keep going if we're not onlyTopLevel
                    if (!onlyTopLevel)
                    {
                        // Load assembly in the reflection-only context
                        Assembly newAssembly = TryLoadAssembly(name);

                        // Check for valid assembly for this new AssemblyInformation
                        if (newAssembly != null)
                        {
                            // Add this new assembly and get its dependents
                            FillDependentAssemblies(newAssembly, false);
                        }
                    }
                }

                // Add our assembly as a referencing assembly to this new reference
                AddReferencingAssembly(ai, parentAI);
            }
        }

        /// <summary>
        /// LoadTimeMS covers both load attempts, including failed ones. When loading fails,
        /// IsFrameworkAssembly keeps its previous value.
        /// </summary>
        private void SetAssemblyInformation(AssemblyInformation ai)
        {
            Stopwatch s = new Stopwatch();
            s.Start();
            Assembly assembly = TryLoadAssembly(ai.Name);
            s.Stop();

            // Setup sizes and counts
            ai.LoadTimeMS = s.ElapsedMilliseconds;

            // If there's no assembly, don't try and pull detailed info
            if (assembly == null)
            {
                ai.PEKind = null;
                ai.TargetPlatforms = null;
                ai.ModuleFile = null;
                return;
            }

            // Get PE Kind and target platforms from the main module
            PortableExecutableKinds pe;
            ImageFileMachine machine;
            assembly.ManifestModule.GetPEKind(out pe, out machine);
            ai.PEKind = pe;
            ai.TargetPlatforms = machine;
            ai.ModuleFile = assembly.Location;
            ai.IsFrameworkAssembly = DetectFrameworkAssembly(assembly);
        }

        /// <summary>
        /// Checks for a file of the same name under InstallRoot plus the runtime version, for
        /// example InstallRoot\v4.0.30319\System.dll.
        /// </summary>
        private bool DetectFrameworkAssembly(Assembly a)
        {
            try
            {
                // Get the source assembly in the GAC directory
                String assemblyName = Path.GetFileName(a.CodeBase);
                String gacPath = Path.Combine(GetFrameworkInstallPath(), a.ImageRuntimeVersion);
                String gacAssemblyPath = Path.Combine(gacPath, assemblyName);

                // Success if the file exists in the GAC directory
                return File.Exists(gacAssemblyPath);
            }
            catch(Exception e)
            {
                ErrorDump.DumpError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string when the registry key or its InstallRoot value can't be read.
        /// </summary>
        private string GetFrameworkInstallPath()
        {
            string result = string.Empty;
            try
            {
                Microsoft.Win32.RegistryKey rk =
		            Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\.NETFramework");
		        result = rk.GetValue("InstallRoot").ToString();
            }
            catch(Exception e)
            {
                ErrorDump.DumpError(e.Message);
            }
            return result;
        }
        /// <summary>
        /// Private only when both the public key and its token are null or empty; a strong-named
        /// reference may carry just the token.
        /// </summary>
        private VisibilityType GetAssemblyVisibility(AssemblyName name)
        {
            if (name.GetPublicKey() == null || name.GetPublicKey().Length == 0)
            {
                if (name.GetPublicKeyToken() == null || name.GetPublicKeyToken().Length == 0)
                {
                    return VisibilityType.Private;
                }
            }
            return VisibilityType.Shared;
        }

        private void AddReferencingAssembly(AssemblyInformation ai, AssemblyInformation reference)
        {
            AssemblyInformation referenced = ai.GetReferencingAssemblyInfo(reference);
            if (referenced == null)
            {
                ai.ReferencingAssemblies.Add(reference);
            }
        }

        /// <summary>
        /// Tries the full display name first, then a .dll of the simple name in the module's
        /// directory; returns null if both fail.
        /// </summary>
        private Assembly TryLoadAssembly(AssemblyName assemblyName)
        {
            // First, try to load this in the reflection-only context
            Assembly assembly = null;
            try
            {
                assembly = Assembly.ReflectionOnlyLoad(assemblyName.FullName);
            }
            catch
            {
                // Ignore
            }

            // If that fails, try and load via the path and file name
            if (assembly == null)
            {
                try
                {
                    string file = GetAssemblyFilePath(assemblyName.Name) + ".dll";
                    assembly = Assembly.ReflectionOnlyLoadFrom(file);
                }
                catch
                {
					// Ignore
                }
            }

            // Return what we have here (may be null)
            return assembly;
        }

        private AssemblyInformation GetAssemblyInfoFromList(AssemblyName name)
        {
            for (int index = 0; index < m_assemblies.Count; index++)
            {
                AssemblyInformation ai = m_assemblies[index];
                // Full names include version, culture and public key token, so two versions of one
                // assembly are kept as separate entries.
                if (ai.Name.FullName == name.FullName)
                {
                    return m_assemblies[index];
                }
            }

            return null;
        }

        private string m_modulePath;
        private string GetAssemblyFilePath(string assemblyName)
        {
            return Path.Combine(m_modulePath, assemblyName);
        }
	}
}
