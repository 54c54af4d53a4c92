using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;

namespace DependsNet.Tests
{
    /// <summary>
    /// Test inputs, and the reflection that drives MainForm's private handlers as its menus do.
    /// </summary>
    static class Fixtures
    {
        /// <summary>
        /// Orphan.dll (version 1.2.3.4), which references System and Missing; Missing.dll is deleted.
        /// Built once: the reflection-only context keeps the first Orphan it loads.
        /// </summary>
        public static readonly string Orphan = BuildOrphan();

        /// <summary>
        /// Orphan's Child derives from Missing's Base, so Orphan references Missing. Missing.dll is
        /// deleted only after both are saved, which leaves that reference unresolvable.
        /// </summary>
        private static string BuildOrphan()
        {
            // A fresh directory per run, so saved files never collide with earlier runs.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            AssemblyBuilder missing = AppDomain.CurrentDomain.DefineDynamicAssembly(
                new AssemblyName("Missing"), AssemblyBuilderAccess.Save, dir);
            TypeBuilder baseType = missing.DefineDynamicModule("Missing.dll").DefineType("Base", TypeAttributes.Public);
            baseType.CreateType();
            missing.Save("Missing.dll");

            AssemblyBuilder orphan = AppDomain.CurrentDomain.DefineDynamicAssembly(
                new AssemblyName("Orphan, Version=1.2.3.4"), AssemblyBuilderAccess.Save, dir);
            TypeBuilder child = orphan.DefineDynamicModule("Orphan.dll").DefineType("Child", TypeAttributes.Public, baseType);
            // A Uri field is what gives Orphan its reference to System.
            child.DefineField("address", typeof(Uri), FieldAttributes.Public);
            child.CreateType();
            orphan.Save("Orphan.dll");
            File.Delete(Path.Combine(dir, "Missing.dll"));
            return Path.Combine(dir, "Orphan.dll");
        }

        public static string ProgramFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DependsNet.exe"); }
        }

        public static T Field<T>(object target, string name)
        {
            // Finds only fields declared on the runtime type, not private fields of base types. A
            // wrong name gives a NullReferenceException.
            return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }

        public static object Call(object target, string method, params object[] args)
        {
            // An overloaded name makes GetMethod throw AmbiguousMatchException.
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// Opens a file as File > Open does once its dialog returns the file.
        /// </summary>
        public static void Open(MainForm form, string file)
        {
            // The file name is set before loading, as the dialog path would, so later handlers
            // such as refresh read the same file.
            form.GetType().GetField("m_filename", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, file);
            Call(form, "LoadDependentModules", file);
            Call(form, "ListDependentModules", true);
        }

        /// <summary>
        /// Runs an action that shows a modal form, answers that form and returns it.
        /// </summary>
        public static Form Answer(DialogResult answer, Action action)
        {
            Form shown = null;
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                // The modal form runs its own message loop, so the tick fires while action() is
                // still blocked inside it. Setting DialogResult closes that form.
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // Only the first modal form is answered. A second modal in the same action
                        // would stay open, and null is returned if none appears.
                        if (form.Modal && shown == null)
                        {
                            shown = form;
                            form.DialogResult = answer;
                            break;
                        }
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        /// <summary>
        /// The text of a message box shown by Mono's Windows Forms.
        /// </summary>
        public static string MessageText(Form box)
        {
            // Reads a private field of Mono's message box, so this works only under Mono's Windows
            // Forms.
            return Field<string>(box, "msgbox_text");
        }
    }
}
