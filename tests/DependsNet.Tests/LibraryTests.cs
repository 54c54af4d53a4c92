/*
 * Checks two library pieces without the form: the dependency lister's top-level scan of the
 * generated Orphan fixture, and XmlSettings reading, changing, removing and saving entries through
 * a round trip on a file.
 */
using System.IO;
using System.Linq;
using Pelrorix.Utilities;
using Pelrorix.Utils;
using Xunit;

namespace DependsNet.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void TopLevelDependentAssembliesAreOnlyTheDirectReferences()
        {
            var assemblies = new DependencyLister().GetTopLevelDependentAssemblies(Fixtures.Orphan);

            // The names are sorted before comparing, so the order the lister returns doesn't
            // matter; only Orphan's two direct references may appear.
            Assert.Equal(new[] { "Missing", "System" }, assemblies.Select(ai => ai.Name.Name).OrderBy(name => name));
            // Each entry must name Orphan as its single referencing assembly.
            Assert.All(assemblies, ai => Assert.Equal("Orphan", ai.ReferencingAssemblies.Single().Name.Name));
        }

        [Fact]
        public void XmlSettingsReadsSetsRemovesAndSaves()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<settings><setting name=\"kept\" value=\"1\"/><setting name=\"gone\" value=\"2\"/></settings>");
            XmlSettings settings = new XmlSettings(file);

            Assert.Equal("1", settings["kept"]);
            Assert.Null(settings["absent"]);
            settings["kept"] = "3";
            // A name holding an apostrophe and double quotes checks that such keys survive Save
            // and a reload.
            settings["it's \"new\""] = "4";
            settings.Remove("gone");
            settings.Save();

            // A fresh instance reads the saved file, so these values come from disk, not from the
            // first object's memory.
            XmlSettings saved = new XmlSettings(settings.SettingsFile);
            Assert.Equal("3", saved["kept"]);
            Assert.Equal("4", saved["it's \"new\""]);
            Assert.Null(saved["gone"]);
        }
    }
}
