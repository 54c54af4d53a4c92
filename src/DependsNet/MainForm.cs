/*
 * Loads a user-chosen assembly file, gets its dependent assemblies from DependencyLister and shows
 * each one as a row in a details list view, with the row's Tag holding its AssemblyInformation.
 * OpenFile and RefreshList both run the same path: the file path goes into m_filename,
 * LoadDependentModules fills m_assemblyList, and ListDependentModules rebuilds every row from that
 * list. Per-row actions exist twice, in the context menu and in View menu copies that are created
 * at load and found again by name. Actions work on the first selected row. Filtering removes rows
 * from the view only, so m_assemblyList still holds the full result for unfiltering.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Pelrorix.Utils;
using Pelrorix.Utilities;

namespace DependsNet
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Subitem positions within a row, where index 0 is the item text (the module name). They
		/// must match the column order set in InitializeComponent and the seven empty subitems that
		/// ListDependentModules adds.
		/// </summary>
		private const int COL_ASSEMBLY_VERSION_INDEX = 1;
		private const int COL_VISIBILITY_INDEX = 2;
		private const int COL_CODE_INDEX = 3;
		private const int COL_PLATFORMS_INDEX = 4;
		private const int COL_MODULE_FILE_INDEX = 5;
		private const int COL_REFERENCES_INDEX = 6;
		private const int COL_LOADTIME_INDEX = 7;

		/// <summary>
		/// Positions in the images list, matching the SetKeyName order dll, exe, file_not_found.
		/// </summary>
		private const int IMAGE_INDEX_DLL = 0;
		private const int IMAGE_INDEX_EXE = 1;
		private const int IMAGE_INDEX_FILE_NOT_FOUND = 2;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem FileOpenMenu;
		private System.Windows.Forms.ToolStripMenuItem FileCloseMenu;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem FileExitMenu;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem ViewRefreshMenu;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem HelpAboutMenu;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ListView lvwAssemblies;
		private System.Windows.Forms.ColumnHeader COL_MODULE;
		private System.Windows.Forms.ColumnHeader COL_ASSEMBLY_VERSION;
		private System.Windows.Forms.ColumnHeader COL_VISIBILITY;
		private System.Windows.Forms.ColumnHeader COL_CODE;
		private System.Windows.Forms.ColumnHeader COL_PLATFORMS;
		private System.Windows.Forms.ColumnHeader COL_REFERENCES;
		private System.Windows.Forms.ImageList images;
		private System.Windows.Forms.ColumnHeader COL_MODULE_FILE;
		private ContextMenuStrip mnuContextMenu;
		private ToolStripMenuItem mnuShowFileProperties;
		private ToolStripMenuItem mnuOpenCommandPrompt;
		private ToolStripStatusLabel statusMainText;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem mnuReferencingAssemblies;
		private ToolStripMenuItem mnuFileSaveHtml;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripSeparator toolStripMenuItem4;
		private ToolStripMenuItem mnuFilterFrameworkAssemblies;
		private ColumnHeader COL_LOADTIME;
		/// <summary>
		/// Full result of the last successful load. The list view may show a filtered subset, and
		/// unfiltering compares its row count against this list.
		/// </summary>
		private List<AssemblyInformation> m_assemblyList;
		/// <summary>
		/// Path of the loaded file. CloseList empties it, which makes RefreshList do nothing.
		/// SaveHtml also writes it as the report title.
		/// </summary>
		private string m_filename;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.FileOpenMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.FileCloseMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuFileSaveHtml = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.FileExitMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.ViewRefreshMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.HelpAboutMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusMainText = new System.Windows.Forms.ToolStripStatusLabel();
			this.lvwAssemblies = new System.Windows.Forms.ListView();
			this.COL_MODULE = new System.Windows.Forms.ColumnHeader();
			this.COL_ASSEMBLY_VERSION = new System.Windows.Forms.ColumnHeader();
			this.COL_VISIBILITY = new System.Windows.Forms.ColumnHeader();
			this.COL_CODE = new System.Windows.Forms.ColumnHeader();
			this.COL_PLATFORMS = new System.Windows.Forms.ColumnHeader();
			this.COL_MODULE_FILE = new System.Windows.Forms.ColumnHeader();
			this.COL_REFERENCES = new System.Windows.Forms.ColumnHeader();
			this.mnuContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.mnuShowFileProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuOpenCommandPrompt = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuReferencingAssemblies = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.mnuFilterFrameworkAssemblies = new System.Windows.Forms.ToolStripMenuItem();
			this.images = new System.Windows.Forms.ImageList(this.components);
			this.COL_LOADTIME = new System.Windows.Forms.ColumnHeader();
			this.menuStrip1.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.mnuContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.menuStrip1.Size = new System.Drawing.Size(726, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.FileOpenMenu,
            this.FileCloseMenu,
            this.toolStripMenuItem1,
            this.mnuFileSaveHtml,
            this.toolStripMenuItem3,
            this.FileExitMenu});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "&File";
			this.fileToolStripMenuItem.DropDownOpening += new System.EventHandler(this.fileToolStripMenuItem_DropDownOpening);
			// 
			// FileOpenMenu
			// 
			this.FileOpenMenu.Name = "FileOpenMenu";
			this.FileOpenMenu.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
			this.FileOpenMenu.Size = new System.Drawing.Size(158, 22);
			this.FileOpenMenu.Text = "&Open ...";
			this.FileOpenMenu.Click += new System.EventHandler(this.FileOpenMenu_Click);
			// 
			// FileCloseMenu
			// 
			this.FileCloseMenu.Name = "FileCloseMenu";
			this.FileCloseMenu.Size = new System.Drawing.Size(158, 22);
			this.FileCloseMenu.Text = "&Close";
			this.FileCloseMenu.Click += new System.EventHandler(this.FileCloseMenu_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(155, 6);
			// 
			// mnuFileSaveHtml
			// 
			this.mnuFileSaveHtml.Name = "mnuFileSaveHtml";
			this.mnuFileSaveHtml.Size = new System.Drawing.Size(158, 22);
			this.mnuFileSaveHtml.Text = "Save as &HTML...";
			this.mnuFileSaveHtml.Click += new System.EventHandler(this.mnuFileSaveHtml_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(155, 6);
			// 
			// FileExitMenu
			// 
			this.FileExitMenu.Name = "FileExitMenu";
			this.FileExitMenu.Size = new System.Drawing.Size(158, 22);
			this.FileExitMenu.Text = "E&xit";
			this.FileExitMenu.Click += new System.EventHandler(this.FileExitMenu_Click);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ViewRefreshMenu,
            this.toolStripMenuItem2});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.viewToolStripMenuItem.Text = "&View";
			this.viewToolStripMenuItem.DropDownOpening += new System.EventHandler(this.ViewRefreshMenu_DropDownOpening);
			// 
			// ViewRefreshMenu
			// 
			this.ViewRefreshMenu.Name = "ViewRefreshMenu";
			this.ViewRefreshMenu.ShortcutKeys = System.Windows.Forms.Keys.F5;
			this.ViewRefreshMenu.Size = new System.Drawing.Size(132, 22);
			this.ViewRefreshMenu.Text = "&Refresh";
			this.ViewRefreshMenu.Click += new System.EventHandler(this.ViewRefreshMenu_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(129, 6);
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.HelpAboutMenu});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
			this.helpToolStripMenuItem.Text = "&Help";
			// 
			// HelpAboutMenu
			// 
			this.HelpAboutMenu.Name = "HelpAboutMenu";
			this.HelpAboutMenu.Size = new System.Drawing.Size(107, 22);
			this.HelpAboutMenu.Text = "&About";
			this.HelpAboutMenu.Click += new System.EventHandler(this.HelpAboutMenu_Click);
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusMainText});
			this.statusStrip.Location = new System.Drawing.Point(0, 371);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(726, 22);
			this.statusStrip.TabIndex = 2;
			// 
			// statusMainText
			// 
			this.statusMainText.Name = "statusMainText";
			this.statusMainText.Size = new System.Drawing.Size(48, 17);
			this.statusMainText.Text = "Ready...";
			// 
			// lvwAssemblies
			// 
			this.lvwAssemblies.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.COL_MODULE,
            this.COL_ASSEMBLY_VERSION,
            this.COL_VISIBILITY,
            this.COL_CODE,
            this.COL_PLATFORMS,
            this.COL_MODULE_FILE,
            this.COL_REFERENCES,
            this.COL_LOADTIME});
			this.lvwAssemblies.ContextMenuStrip = this.mnuContextMenu;
			this.lvwAssemblies.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvwAssemblies.FullRowSelect = true;
			this.lvwAssemblies.Location = new System.Drawing.Point(0, 24);
			this.lvwAssemblies.MultiSelect = false;
			this.lvwAssemblies.Name = "lvwAssemblies";
			this.lvwAssemblies.Size = new System.Drawing.Size(726, 347);
			this.lvwAssemblies.SmallImageList = this.images;
			this.lvwAssemblies.TabIndex = 3;
			this.lvwAssemblies.UseCompatibleStateImageBehavior = false;
			this.lvwAssemblies.View = System.Windows.Forms.View.Details;
			this.lvwAssemblies.SelectedIndexChanged += new System.EventHandler(this.lvwAssemblies_SelectedIndexChanged);
			// 
			// COL_MODULE
			// 
			this.COL_MODULE.Text = "Module";
			this.COL_MODULE.Width = 100;
			// 
			// COL_ASSEMBLY_VERSION
			// 
			this.COL_ASSEMBLY_VERSION.Text = "Assembly Version";
			this.COL_ASSEMBLY_VERSION.Width = 100;
			// 
			// COL_VISIBILITY
			// 
			this.COL_VISIBILITY.Text = "Visibility";
			this.COL_VISIBILITY.Width = 100;
			// 
			// COL_CODE
			// 
			this.COL_CODE.Text = "Code";
			this.COL_CODE.Width = 100;
			// 
			// COL_PLATFORMS
			// 
			this.COL_PLATFORMS.Text = "Target Platforms";
			this.COL_PLATFORMS.Width = 100;
			// 
			// COL_MODULE_FILE
			// 
			this.COL_MODULE_FILE.Text = "Module File";
			this.COL_MODULE_FILE.Width = 120;
			// 
			// COL_REFERENCES
			// 
			this.COL_REFERENCES.Text = "Referencing Assemblies";
			this.COL_REFERENCES.Width = 200;
			// 
			// mnuContextMenu
			// 
			this.mnuContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuShowFileProperties,
            this.mnuOpenCommandPrompt,
            this.mnuReferencingAssemblies,
            this.toolStripMenuItem4,
            this.mnuFilterFrameworkAssemblies});
			this.mnuContextMenu.Name = "mnuContextMenu";
			this.mnuContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.mnuContextMenu.Size = new System.Drawing.Size(246, 98);
			this.mnuContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.mnuContextMenu_Opening);
			// 
			// mnuShowFileProperties
			// 
			this.mnuShowFileProperties.Name = "mnuShowFileProperties";
			this.mnuShowFileProperties.Size = new System.Drawing.Size(245, 22);
			this.mnuShowFileProperties.Text = "&File Properties...";
			this.mnuShowFileProperties.Click += new System.EventHandler(this.mnuShowFileProperties_Click);
			// 
			// mnuOpenCommandPrompt
			// 
			this.mnuOpenCommandPrompt.Name = "mnuOpenCommandPrompt";
			this.mnuOpenCommandPrompt.Size = new System.Drawing.Size(245, 22);
			this.mnuOpenCommandPrompt.Text = "Open &comand prompt...";
			this.mnuOpenCommandPrompt.Click += new System.EventHandler(this.mnuOpenCommandPrompt_Click);
			// 
			// mnuReferencingAssemblies
			// 
			this.mnuReferencingAssemblies.Name = "mnuReferencingAssemblies";
			this.mnuReferencingAssemblies.Size = new System.Drawing.Size(245, 22);
			this.mnuReferencingAssemblies.Text = "Show &referencing assemblies...";
			this.mnuReferencingAssemblies.Click += new System.EventHandler(this.mnuReferencingAssemblies_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(242, 6);
			// 
			// mnuFilterFrameworkAssemblies
			// 
			this.mnuFilterFrameworkAssemblies.Name = "mnuFilterFrameworkAssemblies";
			this.mnuFilterFrameworkAssemblies.Size = new System.Drawing.Size(245, 22);
			this.mnuFilterFrameworkAssemblies.Text = "Filter &out Framework Assemblies";
			this.mnuFilterFrameworkAssemblies.Click += new System.EventHandler(this.mnuFilterFrameworkAssemblies_Click);
			// 
			// images
			// 
			this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
			this.images.TransparentColor = System.Drawing.Color.Fuchsia;
			this.images.Images.SetKeyName(0, "dll.bmp");
			this.images.Images.SetKeyName(1, "exe.bmp");
			this.images.Images.SetKeyName(2, "file_not_found.bmp");
			// 
			// COL_LOADTIME
			// 
			this.COL_LOADTIME.Text = "Load time (ms)";
			this.COL_LOADTIME.Width = 120;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(726, 393);
			this.Controls.Add(this.lvwAssemblies);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.Text = "Depends.NET (Beta 2)";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.mnuContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region GUI Event Handlers
		
		public MainForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Copies the context menu's per-row actions into the View menu. The names set here are the
		/// keys that EnableDisableActionMenuItems, SetCheckOnFilterMenuItems and
		/// mnuFilterFrameworkAssemblies_Click look up. With a renamed item the string indexer
		/// returns null and those lookups throw.
		/// </summary>
		private void InitializeFileActionMenuItems()
		{
			// The text is taken from the context item so both menus read alike. The click handler
			// is shared, so handlers read the list selection rather than the sender.
			ToolStripMenuItem viewItemProperties = new ToolStripMenuItem(mnuShowFileProperties.Text);
			viewItemProperties.Name = "viewItemFileProps";
			viewItemProperties.Click += new EventHandler(mnuShowFileProperties_Click);
			this.viewToolStripMenuItem.DropDownItems.Add(viewItemProperties);

			ToolStripMenuItem viewItemOpenCommandPrompt = new ToolStripMenuItem(mnuOpenCommandPrompt.Text);
			viewItemOpenCommandPrompt.Name = "viewItemOpenCmdPrompt";
			viewItemOpenCommandPrompt.Click += new EventHandler(mnuOpenCommandPrompt_Click);
			this.viewToolStripMenuItem.DropDownItems.Add(viewItemOpenCommandPrompt);

			ToolStripMenuItem viewItemReferencingAssemblies = new ToolStripMenuItem(mnuReferencingAssemblies.Text);
			viewItemReferencingAssemblies.Name = "viewReferences";
			viewItemReferencingAssemblies.Click += new EventHandler(mnuReferencingAssemblies_Click);
			this.viewToolStripMenuItem.DropDownItems.Add(viewItemReferencingAssemblies);

			ToolStripSeparator menuSeparator = new ToolStripSeparator();
			this.viewToolStripMenuItem.DropDownItems.Add(menuSeparator);

			ToolStripMenuItem viewFilterFrameworkAssemblies = new ToolStripMenuItem(mnuFilterFrameworkAssemblies.Text);
			viewFilterFrameworkAssemblies.Name = "viewFilterFrameworkAssemblies";
			viewFilterFrameworkAssemblies.Click += new EventHandler(mnuFilterFrameworkAssemblies_Click);
			this.viewToolStripMenuItem.DropDownItems.Add(viewFilterFrameworkAssemblies);
		}

		/// <summary>
		/// Runs when the View menu opens and enables the three action copies only while a row is
		/// selected. The filter copy stays enabled either way.
		/// </summary>
		private void EnableDisableActionMenuItems(ToolStripDropDownItem topItem)
		{
			if (topItem == null)
				return;
			bool anyItemSelected = lvwAssemblies.SelectedItems.Count > 0;

			viewToolStripMenuItem.DropDownItems["viewItemFileProps"].Enabled = anyItemSelected;
			viewToolStripMenuItem.DropDownItems["viewItemOpenCmdPrompt"].Enabled = anyItemSelected;
			viewToolStripMenuItem.DropDownItems["viewReferences"].Enabled = anyItemSelected;
		}

		/// <summary>
		/// For each tool defined in the settings file, adds one item to the context menu and one to
		/// the View menu, both tagged with the CustomTool. A pair of separators goes in only before
		/// the first tool, so with no tools neither menu changes. Any exception is passed to
		/// ErrorDump, and items added before it stay in the menus.
		/// </summary>
		private void InitializeCustomTools()
		{
			try
			{
				XmlSettingsEx xmlSettings = new XmlSettingsEx(XmlSettings.ConfigFile);
				bool firstTool = true;
				foreach (CustomTool tool in xmlSettings.GetDefinedTools())
				{
					if (firstTool)
					{
						ToolStripSeparator menuSeparator = new ToolStripSeparator();
						this.mnuContextMenu.Items.Add(menuSeparator);

						ToolStripSeparator menuSeparator2 = new ToolStripSeparator();
						this.viewToolStripMenuItem.DropDownItems.Add(menuSeparator2);
						firstTool = false;
					}
					ToolStripMenuItem item = new ToolStripMenuItem(tool.DisplayText);
					item.Tag = tool;
					this.mnuContextMenu.Items.Add(item);
					item.Click += new EventHandler(ToolClick);
					ToolStripMenuItem item2 = new ToolStripMenuItem(tool.DisplayText);
					item2.Tag = tool;
					this.viewToolStripMenuItem.DropDownItems.Add(item2);
					item2.Click += new EventHandler(ToolClick);
				}
			}
			catch (Exception ex)
			{
				ErrorDump.DumpError(ex.Message);
			}
		}

		/// <summary>
		/// Shared by both menu copies of a tool. The tool comes from the sender's Tag and the
		/// assembly from the first selected row. Rows whose module file was not found are skipped.
		/// </summary>
		private void ToolClick(object sender, EventArgs e)
		{
			if (this.lvwAssemblies.SelectedItems.Count == 0)
				return;

			ToolStripItem item = sender as ToolStripItem;
			if (item != null)
			{
				CustomTool tool = item.Tag as CustomTool;
				AssemblyInformation ai = lvwAssemblies.SelectedItems[0].Tag as AssemblyInformation;
				if (tool != null && ai != null && !string.IsNullOrEmpty(ai.ModuleFile))
				{
					try
					{
						// The path is wrapped in quotes so a path with spaces reaches the tool as
						// a single argument.
						Pelrorix.Utils.Shell.LaunchProcess(tool.Executable, "\"" + ai.ModuleFile + "\"");						
					}
					catch (Win32Exception win32Ex)
					{
						// The Win32Exception case uses the overload that also shows the
						// exception's ErrorCode.
						this.ShowError(win32Ex, string.Format("Could not run tool {0}", tool.Executable), win32Ex.ErrorCode);
					}
					catch (Exception ex)
					{
						this.ShowError(ex, string.Format("Could not run tool {0}", tool.Executable));
					}
				}
			}
		}

		private void EnableDisableFileMenuItems()
		{
			this.mnuFileSaveHtml.Enabled = lvwAssemblies.Items.Count > 0;
		}

		/// <summary>
		/// Enables the sender only while a row is selected; the sender is cast with as, so it must
		/// be a ToolStripItem.
		/// </summary>
		private void ActionDropDownOpening(object sender, EventArgs e)
		{
			ToolStripItem item = sender as ToolStripItem;
			item.Enabled = lvwAssemblies.SelectedItems.Count > 0;
		}

		private void FileOpenMenu_Click(object sender, EventArgs e)
		{
			OpenFile();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Nothing happens unless the dialog returns OK. m_filename is set before loading, so
		/// Refresh later retries this path even if this load fails. On failure,
		/// ListDependentModules rebuilds from whatever m_assemblyList already held.
		/// </summary>
		private void OpenFile()
		{
			OpenFileDialog fileDlg = new OpenFileDialog();
			fileDlg.AddExtension = false;
			fileDlg.CheckFileExists = true;
			fileDlg.CheckPathExists = true;
			fileDlg.Filter = "Executables|*.exe|Dynamic Link Libraries|*.dll|All files|*.*";
			fileDlg.FilterIndex = 0;
			fileDlg.Multiselect = false;
			fileDlg.Title = "Select .NET Assembly to load..";
			if (fileDlg.ShowDialog() == DialogResult.OK)
			{
				m_filename = fileDlg.FileName;
				LoadDependentModules(fileDlg.FileName);
				ListDependentModules(true);
			}
		}

		/// <summary>
		/// Picks the icon from the file extension. No module file gives the not-found icon, a name
		/// ending in ".exe" in any case gives the exe icon, and anything else, ".dll" included,
		/// gives the dll icon. For example, "C:\app\Tool.EXE" gives index 1.
		/// </summary>
		private int GetImageIndex(AssemblyInformation ai)
		{
			if (ai == null || string.IsNullOrEmpty(ai.ModuleFile))
				return IMAGE_INDEX_FILE_NOT_FOUND;
			return ai.ModuleFile.EndsWith(".exe", StringComparison.InvariantCultureIgnoreCase) ? IMAGE_INDEX_EXE : IMAGE_INDEX_DLL;
		}

		/// <summary>
		/// On success this replaces m_assemblyList and puts the path in the title bar. On an
		/// exception it shows an error box and leaves both unchanged.
		/// </summary>
		private void LoadDependentModules(string filename)
		{
			DependencyLister lister = new DependencyLister();

			try
			{
				m_assemblyList = lister.GetDependentAssemblies(filename);
				SetWindowTitle(filename);
			}
			catch (Exception ex)
			{
				ShowError(ex,
					string.Format("Failed to load {0}. This file may not be a valid .NET assembly", filename));
			}
		}

		/// <summary>
		/// A null or empty path restores the title from AboutForm.AssemblyTitle.
		/// </summary>
		private void SetWindowTitle(string loadedFile)
		{
			if (string.IsNullOrEmpty(loadedFile))
			{
				this.Text = AboutForm.AssemblyTitle;
			}
			else
				this.Text = loadedFile;
		}

		/// <summary>
		/// Clears the view first, so any filter that was applied is dropped. Seven empty subitems
		/// are added before the indexed assignments because SubItems[i] must already exist. With
		/// the item text at 0, that gives indexes 1 to 7. PEKind or TargetPlatforms without a value
		/// show as "Unknown". Exceptions go to ErrorDump, and rows added before the failure stay in
		/// the view.
		/// </summary>
		private void ListDependentModules(bool resizeColumns)
		{
			this.lvwAssemblies.Items.Clear();
			ListViewItem item = null;
			try
			{
				foreach (AssemblyInformation ai in m_assemblyList)
				{
					item = this.lvwAssemblies.Items.Add(ai.Name.Name);
					item.ImageIndex = GetImageIndex(ai);
					item.Tag = ai;
					item.SubItems.Add(string.Empty);
					item.SubItems.Add(string.Empty);
					item.SubItems.Add(string.Empty);
					item.SubItems.Add(string.Empty);
					item.SubItems.Add(string.Empty);
					item.SubItems.Add(string.Empty);
					item.SubItems.Add(string.Empty);
					item.SubItems[COL_ASSEMBLY_VERSION_INDEX].Text = ai.Name.Version.ToString();
					item.SubItems[COL_VISIBILITY_INDEX].Text = ai.Visibility.ToString();
					item.SubItems[COL_CODE_INDEX].Text = ai.PEKind.HasValue ? ai.PEKind.Value.ToString() : "Unknown";
					item.SubItems[COL_PLATFORMS_INDEX].Text = ai.TargetPlatforms.HasValue ? ai.TargetPlatforms.Value.ToString() : "Unknown";
					item.SubItems[COL_MODULE_FILE_INDEX].Text = ai.ModuleFile;
					item.SubItems[COL_REFERENCES_INDEX].Text =
						GetPrintableAssemblyList(ai.ReferencingAssemblies);
					item.SubItems[COL_LOADTIME_INDEX].Text = ai.LoadTimeMS.ToString();
				}
				// Unfiltering passes false so that column widths stay as they are.
				if (resizeColumns)
					ResizeColumns();
			}
			catch (Exception ex)
			{
				ErrorDump.DumpError(ex.Message);
			}
		}

		/// <summary>
		/// The References and Module File columns are set to a fixed 200 pixels instead of being
		/// fitted to their content; every other column is sized to its widest cell.
		/// </summary>
		private void ResizeColumns()
		{
			foreach (ColumnHeader header in lvwAssemblies.Columns)
			{
				if (header.Index == COL_REFERENCES.Index)
					header.Width = 200;
				else if (header.Index == COL_MODULE_FILE.Index)
					header.Width = 200;
				else
					header.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
			}
		}

		/// <summary>
		/// Joins names with ", ". For example, assemblies named A, B and C give "A, B, C". A null
		/// or empty list gives an empty string. The separator is added only once the builder
		/// already holds text.
		/// </summary>
		private string GetPrintableAssemblyList(List<AssemblyInformation> ais)
		{
			if (ais == null || ais.Count == 0)
				return string.Empty;
			StringBuilder sb = new StringBuilder();
			foreach (AssemblyInformation ai in ais)
			{
				if (sb.Length > 0)
					sb.AppendFormat(", {0}", ai.Name.Name);
				else
					sb.Append(ai.Name.Name);
			}
			return sb.ToString();
		}

		private void ShowFileProperties(AssemblyInformation ai)
		{
			// An empty ModuleFile means the file was not found, so a warning is shown instead of
			// opening the dialog.
			if (string.IsNullOrEmpty(ai.ModuleFile))
			{
				this.ShowWarning(
					string.Format("{0} file not found.", ai.Name.Name), "Cannot launch");
				return;
			}

			Pelrorix.Utils.Shell.ShowFileProperties(ai.ModuleFile);
		}

		private void OpenCommandPrompt(AssemblyInformation ai)
		{
			if (string.IsNullOrEmpty(ai.ModuleFile))
			{
				this.ShowWarning(
					string.Format("{0} file not found.", ai.Name.Name), "Cannot launch");
				return;
			}

			// cmd's /k keeps the window open after the command runs. cd /d also switches drive,
			// and the quotes keep directories with spaces intact.
			string directory = Path.GetDirectoryName(ai.ModuleFile);
			Pelrorix.Utils.Shell.LaunchProcess("cmd.exe", "/k cd /d \"" + directory + "\"");
		}

		private void ShowAssemblyInfoStatus(AssemblyInformation ai)
		{
			if (ai == null)
			{
				this.statusStrip.Text = string.Empty;
				return;
			}
			StringBuilder sb = new StringBuilder();
			string fileInfo = string.IsNullOrEmpty(ai.ModuleFile) ?
				 string.Format("File not found for {0}", ai.Name.Name) : ai.ModuleFile;
			sb.AppendFormat("{0}, version = {1}", fileInfo, ai.Name.Version);
			this.statusMainText.Text = sb.ToString();
		}

		/// <summary>
		/// Clears the rows and the stored path but keeps m_assemblyList. Because m_filename is now
		/// empty, Refresh does nothing until another file is opened.
		/// </summary>
		private void CloseList()
		{
			lvwAssemblies.Items.Clear();
			m_filename = string.Empty;
			SetWindowTitle(null);
		}

		private void Exit()
		{
			Close();
		}

		/// <summary>
		/// After reloading and fully rebuilding, the view holds every assembly again, so both
		/// filter check marks are cleared to match.
		/// </summary>
		private void RefreshList()
		{
			if (!string.IsNullOrEmpty(m_filename))
			{
				LoadDependentModules(m_filename);
				ListDependentModules(true);
				SetCheckOnFilterMenuItems(false);
			}
		}

		private void ShowWarning(string message, string caption)
		{
			MessageBox.Show(message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void ShowError(Exception e, string message)
		{
			StringBuilder sb = new StringBuilder();
			// Example output: "Error: Error saving HTML" on the first line and "Exception:
			// <exception message>" on the second.
			sb.AppendFormat("Error: {0}\r\nException: {1}", message, e.Message);
			MessageBox.Show(sb.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void ShowError(Exception e, string message, int errorCode)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Error: {0}\r\nError code: {1}\r\nException: {2}", message, errorCode, e.Message);
			MessageBox.Show(sb.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Uses the first selected row and shows the dialog modally, owned by this form.
		/// </summary>
		private void ShowReferencingAssemblies()
		{
			if (lvwAssemblies.SelectedItems.Count > 0)
			{
				AssemblyInformation ai = lvwAssemblies.SelectedItems[0].Tag as AssemblyInformation;
				ReferencingAssemblyForm f = new ReferencingAssemblyForm(ai);
				f.Owner = this;
				f.ShowDialog();
			}
		}

		private void SaveHtmlReport()
		{
			SaveFileDialog fileDlg = new SaveFileDialog();
			fileDlg.AddExtension = false;
			fileDlg.CheckPathExists = true;
			fileDlg.Filter = "Html files|*.html|Htm files|*.htm|All files|*.*";
			fileDlg.FilterIndex = 0;
			fileDlg.Title = "Save as HTML";
			if (fileDlg.ShowDialog() == DialogResult.OK)
			{
				this.SaveHtml(fileDlg.FileName);
			}
		}

		/// <summary>
		/// Writes the rows currently in the list view, so a filtered view gives a filtered report.
		/// The load-time column is not written. FileMode.Create replaces an existing file, and
		/// report.css is linked relative to the saved page. Exceptions, including ones raised while
		/// writing, end in an error box.
		/// </summary>
		private void SaveHtml(string file)
		{
			try
			{
				using (TextWriter writer = new StreamWriter(
					File.Open(file, FileMode.Create, FileAccess.Write, FileShare.None)))
				{
					writer.WriteLine("<html>");
					writer.WriteLine("\t<head><title>{0}</title><link rel=\"stylesheet\" type=\"text/css\" href=\"report.css\" /></head>",
						this.m_filename);
					writer.WriteLine("<body>");
					writer.WriteLine("<table>");
					//Write header row
					writer.WriteLine("<tr class=\"headerClass\">");
					writer.WriteLine("<td>Module name</td><td>Version</td><td>Visibility</td><td>Code</td><td>Target Platform</td><td>Module file</td><td>Referencing Assemblies</td>");
					writer.WriteLine("</tr>");

					string itemClass = "itemClass";
					foreach (ListViewItem item in this.lvwAssemblies.Items)
					{
						AssemblyInformation ai = item.Tag as AssemblyInformation;
						writer.WriteLine("<tr class=\"{0}\">", itemClass);
						writer.WriteLine("<td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td>",
							 ai.Name.Name, ai.Name.Version, ai.Visibility, ai.PEKind, ai.TargetPlatforms, ai.ModuleFile);
						writer.WriteLine("<td><table>");
						foreach (AssemblyInformation ai2 in ai.ReferencingAssemblies)
						{
							writer.WriteLine("<tr class=\"{1}\"><td>{0}</td></tr>", ai2.Name.Name, itemClass);
						}
						writer.WriteLine("</table></td>");
						writer.WriteLine("</tr>");
						// Alternates row classes: the first row gets itemClass, the second
						// itemAltClass, the third itemClass again. Nested referencing rows reuse
						// their parent row's class.
						itemClass = itemClass == "itemClass" ? "itemAltClass" : "itemClass";
					}

					writer.WriteLine("</table>");

					writer.WriteLine("</body>");
					writer.WriteLine("</html>");
				}

				// The offer to open the report comes only after the using block has disposed the
				// writer, so the file is complete when opened.
				if (MessageBox.Show("Report has been saved at " + file + "\r\nWould you like to view it?", "Saved",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					Pelrorix.Utils.Shell.ShellExec(file);
				}
			}
			catch (Exception ex)
			{
				this.ShowError(ex, "Error saving HTML");
			}

		}

		private void ShowAbout()
		{
			AboutForm aboutDlg = new AboutForm();
			aboutDlg.ShowDialog();
		}

		/// <summary>
		/// When applyFilter is true, matching rows are collected first and removed afterwards, so
		/// no row is removed during the indexed scan. When it is false, equal counts mean nothing
		/// was filtered out; otherwise the full list is rebuilt without resizing columns.
		/// </summary>
		private void FilterFrameworkAssemblies(bool applyFilter)
		{
			if (applyFilter)
			{
				//Remove all items flaged as framework assemblies
				List<ListViewItem> items = new List<ListViewItem>();
				for (int i = 0; i < this.lvwAssemblies.Items.Count; i++)
				{
					AssemblyInformation ai = this.lvwAssemblies.Items[i].Tag as AssemblyInformation;
					if (ai.IsFrameworkAssembly)
						items.Add(this.lvwAssemblies.Items[i]);
				}
				foreach (ListViewItem item in items)
					this.lvwAssemblies.Items.Remove(item);


			}
			else
			{
				//Check if items already contain all assemblies
				//If so, no need to refresh
				if (this.m_assemblyList == null || this.lvwAssemblies.Items.Count == this.m_assemblyList.Count)
					return;

				this.ListDependentModules(false);
			}
		}

		/// <summary>
		/// Keeps the View copy and the context menu item checked the same way; the View copy is
		/// found by name.
		/// </summary>
		private void SetCheckOnFilterMenuItems(bool check)
		{
			ToolStripMenuItem item =
				 this.viewToolStripMenuItem.DropDownItems["viewFilterFrameworkAssemblies"] as ToolStripMenuItem;
			item.Checked = check;
			this.mnuFilterFrameworkAssemblies.Checked = check;
		}

		#endregion

		#region Event Handlers
		/// <summary>
		/// Cancels the context menu when no row is selected, which lets its handlers index
		/// SelectedItems[0] directly.
		/// </summary>
		private void mnuContextMenu_Opening(object sender, CancelEventArgs e)
		{
			if (this.lvwAssemblies.SelectedItems.Count == 0)
				e.Cancel = true;
		}

		private void mnuShowFileProperties_Click(object sender, EventArgs e)
		{
			AssemblyInformation ai = this.lvwAssemblies.SelectedItems[0].Tag as AssemblyInformation;
			if (ai != null)
				this.ShowFileProperties(ai);
		}

		private void mnuOpenCommandPrompt_Click(object sender, EventArgs e)
		{
			AssemblyInformation ai = this.lvwAssemblies.SelectedItems[0].Tag as AssemblyInformation;
			if (ai != null)
				this.OpenCommandPrompt(ai);
		}

		/// <summary>
		/// When the selection is cleared, the status text stays as it was.
		/// </summary>
		private void lvwAssemblies_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.lvwAssemblies.SelectedItems.Count == 0)
				return;
			AssemblyInformation ai = this.lvwAssemblies.SelectedItems[0].Tag as AssemblyInformation;
			ShowAssemblyInfoStatus(ai);
		}

		private void FileCloseMenu_Click(object sender, EventArgs e)
		{
			this.CloseList();
		}

		private void FileExitMenu_Click(object sender, EventArgs e)
		{
			this.Exit();
		}

		private void ViewRefreshMenu_Click(object sender, EventArgs e)
		{
			this.RefreshList();
		}

		/// <summary>
		/// The View copies are created before the custom tools, so tool items come after them in
		/// the View menu.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			this.Text = AboutForm.AssemblyTitle;

			this.InitializeFileActionMenuItems();
			this.InitializeCustomTools();
		}

		private void ViewRefreshMenu_DropDownOpening(object sender, EventArgs e)
		{
			this.EnableDisableActionMenuItems(sender as ToolStripDropDownItem);
		}

		private void HelpAboutMenu_Click(object sender, EventArgs e)
		{
			this.ShowAbout();
		}

		private void mnuReferencingAssemblies_Click(object sender, EventArgs e)
		{
			this.ShowReferencingAssemblies();
		}

		private void mnuFileSaveHtml_Click(object sender, EventArgs e)
		{
			this.SaveHtmlReport();
		}

		private void fileToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			this.EnableDisableFileMenuItems();
		}

		/// <summary>
		/// Flips the View copy's check mark on both items, then filters according to the new state.
		/// Either menu's click reads the View copy, which works because SetCheckOnFilterMenuItems
		/// keeps the two in step.
		/// </summary>
		private void mnuFilterFrameworkAssemblies_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem item =
				this.viewToolStripMenuItem.DropDownItems["viewFilterFrameworkAssemblies"] as ToolStripMenuItem;
			this.SetCheckOnFilterMenuItems(!item.Checked);
			this.FilterFrameworkAssemblies(item.Checked);
		}
		#endregion
	}
}
