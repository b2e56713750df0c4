using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Shared
{
    /// <summary>
    /// Mono has no WPF: the names of it that the widgets (their base, UserControl), the widget controller and the
    /// mediators' code need to load (the controller's ParentWindow, a Window; the message boxes' MessageBoxImage) resolve
    /// to empty types. Installed before any code that names them is compiled (Mono remembers a load that failed); nothing
    /// of WPF runs.
    /// </summary>
    internal static class WpfStandIns
    {
        static WpfStandIns()
        {
            AssemblyBuilder wpf = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            ModuleBuilder module = wpf.DefineDynamicModule("PresentationFramework");
            module.DefineType("System.Windows.Controls.UserControl", TypeAttributes.Public).CreateType();
            module.DefineType("System.Windows.Window", TypeAttributes.Public).CreateType();
            module.DefineEnum("System.Windows.MessageBoxImage", TypeAttributes.Public, typeof(int)).CreateType();
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => args.Name.StartsWith("PresentationFramework,") ? wpf : null;
        }

        /// <summary>
        /// Installs them once (the static constructor).
        /// </summary>
        public static void Install()
        {
        }
    }
}
