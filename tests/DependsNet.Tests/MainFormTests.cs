/*
 * Drives MainForm as its menus would: each test gets a fresh, shown form, reaches private controls
 * and handlers through the Fixtures reflection helpers, and checks the assemblies list view, the
 * title and the status text. Files are opened with Fixtures.Open, which sets the file name and
 * calls the load and list methods directly in place of the open dialog. Modal boxes and dialogs
 * are answered by Fixtures.Answer so the test doesn't block, and the form it returns is inspected
 * afterwards. Inputs are the generated Orphan assembly, whose Missing reference was deleted, and
 * the program's own executable.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Pelrorix.Utils;
using Xunit;

namespace DependsNet.Tests
{
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test has its own form, released in
        /// Dispose.
        /// </summary>
        private readonly MainForm m_form = new MainForm();
        private readonly ListView m_list;

        public MainFormTests()
        {
            // Shown before any test acts, so the list view and menus belong to a live window.
            m_form.Show();
            m_list = Fixtures.Field<ListView>(m_form, "lvwAssemblies");
        }

        public void Dispose()
        {
            m_form.Dispose();
        }

        private ListViewItem Row(string name)
        {
            // Single throws when no row or more than one row has this name, so each lookup also
            // asserts the name is listed exactly once.
            return m_list.Items.Cast<ListViewItem>().Single(item => item.Text == name);
        }

        private string[] Cells(string name)
        {
            // Index 0 is the name, 1 the version, 5 the file path and 6 the referencing assemblies
            // joined by ", ".
            return Row(name).SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray();
        }

        [Fact]
        public void StartShowsTheProgramTitleAndEightColumns()
        {
            Assert.Equal("Depends.NET", m_form.Text);
            // The row comparisons below take only the first seven of these columns.
            Assert.Equal(8, m_list.Columns.Count);
            Assert.Equal("Ready...", Fixtures.Field<ToolStripStatusLabel>(m_form, "statusMainText").Text);
        }

        [Fact]
        public void OpenListsTheModuleThenEveryReferenceRecursively()
        {
            string orphan = Fixtures.Orphan;
            Fixtures.Open(m_form, orphan);

            Assert.Equal(orphan, m_form.Text);
            // The opened module sits in the first row, and its referencing-assemblies cell is
            // empty.
            Assert.Equal(new[] { "Orphan", "1.2.3.4", "Private", "ILOnly", "I386", orphan, "" }, Cells("Orphan").Take(7));
            Assert.Same(Row("Orphan"), m_list.Items[0]);
            // Missing.dll no longer exists, so its row has Unknown kinds, an empty path and image
            // index 2.
            Assert.Equal(new[] { "Missing", "0.0.0.0", "Private", "Unknown", "Unknown", "", "Orphan" }, Cells("Missing").Take(7));
            Assert.Equal(2, Row("Missing").ImageIndex);
            string[] system = Cells("System");
            // System is checked only in part, since its full path depends on the machine; its file
            // name is compared instead.
            Assert.Equal(new[] { "4.0.0.0", "Shared", "ILOnly" }, system.Skip(1).Take(3));
            Assert.Equal("System.dll", Path.GetFileName(system[5]));
            // The cell can list several referrers, hence the split; System.Configuration,
            // referenced through System, shows that references are followed past Orphan's direct
            // ones.
            Assert.Contains("Orphan", system[6].Split(new[] { ", " }, StringSplitOptions.None));
            Assert.Contains("System", Cells("System.Configuration")[6].Split(new[] { ", " }, StringSplitOptions.None));
        }

        [Fact]
        public void OpenOfATextFileShowsTheLoadError()
        {
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "not an assembly");

            // OK dismisses the box the failed load raises, and its text is read once Open returns.
            Form box = Fixtures.Answer(DialogResult.OK, () => Fixtures.Open(m_form, text));

            Assert.Contains(string.Format("Failed to load {0}. This file may not be a valid .NET assembly", text),
                Fixtures.MessageText(box));
            // A failed load leaves no rows behind.
            Assert.Empty(m_list.Items);
        }

        [Fact]
        public void SelectedRowShowsItsFileAndVersionInTheStatus()
        {
            string orphan = Fixtures.Orphan;
            Fixtures.Open(m_form, orphan);
            ToolStripStatusLabel status = Fixtures.Field<ToolStripStatusLabel>(m_form, "statusMainText");

            Row("Orphan").Selected = true;
            // A row with a file shows its path and version; a row without one shows the "File not
            // found for" wording instead.
            Assert.Equal(orphan + ", version = 1.2.3.4", status.Text);
            Row("Missing").Selected = true;
            Assert.Equal("File not found for Missing, version = 0.0.0.0", status.Text);
        }

        [Fact]
        public void CloseEmptiesTheListAndRestoresTheTitle()
        {
            Fixtures.Open(m_form, Fixtures.ProgramFile);

            Fixtures.Call(m_form, "FileCloseMenu_Click", this, EventArgs.Empty);

            Assert.Empty(m_list.Items);
            Assert.Equal("Depends.NET", m_form.Text);
        }

        [Fact]
        public void RefreshReadsTheSameFileAgain()
        {
            Fixtures.Open(m_form, Fixtures.ProgramFile);
            int count = m_list.Items.Count;
            // Clearing first proves the rows come back from a new read of the stored file name,
            // not from the old list.
            m_list.Items.Clear();

            Fixtures.Call(m_form, "ViewRefreshMenu_Click", this, EventArgs.Empty);

            Assert.Equal(count, m_list.Items.Count);
            Assert.Equal("DependsNet", m_list.Items[0].Text);
        }

        [Fact]
        public void SaveAsHtmlWritesEveryRowWithItsReferencingAssemblies()
        {
            Fixtures.Open(m_form, Fixtures.Orphan);
            string report = Path.GetTempFileName();

            // Answering No to the "view it?" prompt keeps the report from being opened after it is
            // written.
            Form box = Fixtures.Answer(DialogResult.No, () => Fixtures.Call(m_form, "SaveHtml", report));

            Assert.Contains("Would you like to view it?", Fixtures.MessageText(box));
            string html = File.ReadAllText(report);
            foreach (ListViewItem item in m_list.Items)
            {
                // Each row's name and version must appear as neighbouring cells.
                Assert.Contains("<td>" + item.Text + "</td><td>" + item.SubItems[1].Text + "</td>", html);
            }
            // Referencing assemblies are written as a nested table with one row each; \s* allows
            // any whitespace between tags and \w* any suffix on the item class.
            Assert.Matches("<td>Missing</td><td>0.0.0.0</td><td>Private</td><td></td><td></td><td></td>\\s*"
                + "<td><table>\\s*<tr class=\"item\\w*\"><td>Orphan</td></tr>\\s*</table></td>", html);
        }

        [Fact]
        public void ReferencingAssembliesDialogListsTheSelectedRowsReferences()
        {
            Fixtures.Open(m_form, Fixtures.ProgramFile);
            Row("System.Xml").Selected = true;

            Form dialog = Fixtures.Answer(DialogResult.OK,
                () => Fixtures.Call(m_form, "mnuReferencingAssemblies_Click", this, EventArgs.Empty));

            ListView referencing = Fixtures.Field<ListView>(dialog, "lvwReferencing");
            // The dialog must list the same names, in the same order, as the row's
            // referencing-assemblies cell.
            Assert.Equal(Cells("System.Xml")[6].Split(new[] { ", " }, StringSplitOptions.None),
                referencing.Items.Cast<ListViewItem>().Select(item => item.Text));
        }

        [Fact]
        public void AboutShowsTheTitleAndVersion()
        {
            Form about = Fixtures.Answer(DialogResult.OK, () => Fixtures.Call(m_form, "HelpAboutMenu_Click", this, EventArgs.Empty));

            Assert.Equal("Depends.NET", Fixtures.Field<Label>(about, "lblTitle").Text);
            Assert.Equal("Version 1.0.0.0", Fixtures.Field<Label>(about, "lblVersion").Text);
        }

        [Fact]
        public void ExitClosesTheWindow()
        {
            Fixtures.Call(m_form, "FileExitMenu_Click", this, EventArgs.Empty);

            // Closing a form shown with Show disposes it, so IsDisposed confirms the window
            // closed.
            Assert.True(m_form.IsDisposed);
        }

        [Fact]
        public void CustomToolsOfTheConfigFileStandInBothMenus()
        {
            ToolStripItemCollection context = Fixtures.Field<ContextMenuStrip>(m_form, "mnuContextMenu").Items;
            ToolStripItemCollection view = Fixtures.Field<ToolStripMenuItem>(m_form, "viewToolStripMenuItem").DropDownItems;

            foreach (ToolStripItemCollection menu in new[] { context, view })
            {
                // Items are picked out by their CustomTool tag, so built-in entries are ignored;
                // each menu must hold exactly Checksum and Broken, in that order.
                Assert.Equal(new[] { "Checksum", "Broken" },
                    menu.Cast<ToolStripItem>().Where(item => item.Tag is CustomTool).Select(item => item.Text));
            }
        }

        [Fact]
        public void CustomToolThatCannotStartShowsItsErrorCode()
        {
            Fixtures.Open(m_form, Fixtures.Orphan);
            Row("Orphan").Selected = true;
            ToolStripItem broken = Fixtures.Field<ContextMenuStrip>(m_form, "mnuContextMenu").Items
                .Cast<ToolStripItem>().Single(item => item.Text == "Broken");

            // PerformClick runs the item's handler as a click would; the tool path cannot start,
            // and the pattern allows a negative error code.
            Form box = Fixtures.Answer(DialogResult.OK, broken.PerformClick);

            Assert.Matches("Error: Could not run tool /nonexistent/tool\\s+Error code: -?\\d+", Fixtures.MessageText(box));
        }

        [Fact]
        public void ShellActionsOnARowWithoutFileWarn()
        {
            Fixtures.Open(m_form, Fixtures.Orphan);
            Row("Missing").Selected = true;

            // Both handlers need a file on disk, which the Missing row lacks, so each must warn
            // instead.
            foreach (string handler in new[] { "mnuShowFileProperties_Click", "mnuOpenCommandPrompt_Click" })
            {
                Form box = Fixtures.Answer(DialogResult.OK, () => Fixtures.Call(m_form, handler, this, EventArgs.Empty));
                Assert.Equal("Missing file not found.", Fixtures.MessageText(box));
            }
        }

        [Fact]
        public void FilterRemovesFrameworkAssembliesUntilUncheckedOrRefreshed()
        {
            Fixtures.Open(m_form, Fixtures.ProgramFile);
            int count = m_list.Items.Count;
            ToolStripMenuItem filter = Fixtures.Field<ToolStripMenuItem>(m_form, "mnuFilterFrameworkAssemblies");

            // The first click both checks the item and filters the list.
            filter.PerformClick();
            Assert.True(filter.Checked);
            Assert.Equal("DependsNet", m_list.Items[0].Text);
            // Framework assemblies are judged by the IsFrameworkAssembly flag of each row's tag;
            // System.Windows.Forms is also checked by name.
            Assert.DoesNotContain(m_list.Items.Cast<ListViewItem>(), item => ((AssemblyInformation)item.Tag).IsFrameworkAssembly);
            Assert.DoesNotContain(m_list.Items.Cast<ListViewItem>(), item => item.Text == "System.Windows.Forms");

            // Unchecking restores the full, unfiltered count.
            filter.PerformClick();
            Assert.False(filter.Checked);
            Assert.Equal(count, m_list.Items.Count);

            filter.PerformClick();
            // Refresh after checking clears the check and lists every assembly again.
            Fixtures.Call(m_form, "ViewRefreshMenu_Click", this, EventArgs.Empty);
            Assert.False(filter.Checked);
            Assert.Equal(count, m_list.Items.Count);
        }
    }
}
