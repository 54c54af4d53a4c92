/*
 * Fills the About dialog's caption and labels from the running assembly's metadata: the title
 * comes from AssemblyTitle and the version from the assembly name.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DependsNet
{
    public partial class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();
            this.Text = "About " + AssemblyTitle;
            this.lblTitle.Text = AssemblyTitle;
            this.lblVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        public static string AssemblyTitle
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0 && ((AssemblyTitleAttribute)attributes[0]).Title != string.Empty)
                {
                    return ((AssemblyTitleAttribute)attributes[0]).Title;
                }
                return Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }
    }
}
