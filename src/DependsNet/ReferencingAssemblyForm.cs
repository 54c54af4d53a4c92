/*
 * Shows the names of the assemblies that reference a target assembly. The target is given through
 * the constructor or the TargetAssembly property, and the list is filled once, when the form
 * loads.
 */
using System;
using System.Windows.Forms;
using Pelrorix.Utils;

namespace DependsNet
{
    public partial class ReferencingAssemblyForm : Form
    {
        private AssemblyInformation m_targetAssembly;

        public ReferencingAssemblyForm()
        {
            InitializeComponent();
        }

        public ReferencingAssemblyForm(AssemblyInformation targetAssembly)
        {
            InitializeComponent();
            TargetAssembly = targetAssembly;
        }

        public AssemblyInformation TargetAssembly
        {
            get { return m_targetAssembly; }
            // Only stores the value. Setting it after the form has loaded does not refresh the
            // list.
            set { m_targetAssembly = value; }
        }


        private void DisplayAssemblies()
        {
            // With no target set, the list stays empty.
            if (TargetAssembly != null)
            {
                foreach (AssemblyInformation refAssembly in TargetAssembly.ReferencingAssemblies)
                {
                    // Each referencing assembly adds one item, showing refAssembly.Name.Name.
                    lvwReferencing.Items.Add(refAssembly.Name.Name);
                }
            }
        }

        private void ReferencingAssemblyForm_Load(object sender, EventArgs e)
        {
            this.DisplayAssemblies();
        }
    }
}
