using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("AutoWeighingSystem.Tests.WpfOnMonoTestFramework", "AutoWeighingSystem.Tests")]
// Mono 6.8 can crash when several test threads load the same assembly references at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoWeighingSystem.Tests
{
    /// <summary>
    /// Installs WpfOnMono when the test framework starts, before tests are even found: Mono remembers an
    /// assembly it could not load, and the program's assembly attributes (ThemeInfo) already name PresentationFramework.
    /// </summary>
    public class WpfOnMonoTestFramework : XunitTestFramework
    {
        public WpfOnMonoTestFramework(IMessageSink messageSink) : base(messageSink)
        {
            WpfOnMono.Install();
        }
    }

    /// <summary>
    /// Mono has no WPF. When it cannot load the WPF assemblies this hands it the few members the tested code names:
    /// SystemSetting's loader names MessageBox (it shows nothing), the alarm setters look their texts up through
    /// Application.Current.FindResource (a resource is its own key), and the calibration form names a WPF live-value view
    /// in an ElementHost (empty types, so building the view fails inside the form's own catch).
    /// </summary>
    internal static class WpfOnMono
    {
        private static readonly string[] OtherNames = { "PresentationCore", "WindowsFormsIntegration" };
        private static Assembly framework, others;

        public static void Install()
        {
            if (framework == null)
            {
                framework = Framework();
                others = Others();
            }
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                new AssemblyName(e.Name).Name == "PresentationFramework" ? framework : OtherNames.Contains(new AssemblyName(e.Name).Name) ? others : null;
        }

        private static readonly string Dir = Path.Combine(Path.GetTempPath(), "WpfOnMono", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The types are written to a file and loaded from there: Mono resolves type references into a file-backed
        /// assembly more reliably than into an in-memory one while tests run on several threads.
        /// </summary>
        private static ModuleBuilder Module(string name, out AssemblyBuilder assembly)
        {
            Directory.CreateDirectory(Dir);
            assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, Dir);
            return assembly.DefineDynamicModule(name, name + ".dll");
        }

        private static Assembly Saved(AssemblyBuilder assembly)
        {
            string file = assembly.GetName().Name + ".dll";
            assembly.Save(file);
            return Assembly.LoadFile(Path.Combine(Dir, file));
        }

        private static Assembly Framework()
        {
            AssemblyBuilder ab;
            ModuleBuilder mb = Module("PresentationFramework", out ab);
            Type result = mb.DefineEnum("System.Windows.MessageBoxResult", TypeAttributes.Public, typeof(int)).CreateType();
            TypeBuilder box = mb.DefineType("System.Windows.MessageBox", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
            Return(box.DefineMethod("Show", MethodAttributes.Public | MethodAttributes.Static, result, new[] { typeof(string) }), OpCodes.Ldc_I4_0);
            box.CreateType();
            TypeBuilder app = mb.DefineType("System.Windows.Application", TypeAttributes.Public);
            ConstructorBuilder ctor = app.DefineDefaultConstructor(MethodAttributes.Public);
            ILGenerator il = app.DefineMethod("get_Current", MethodAttributes.Public | MethodAttributes.Static, app, Type.EmptyTypes).GetILGenerator();
            il.Emit(OpCodes.Newobj, ctor);
            il.Emit(OpCodes.Ret);
            il = app.DefineMethod("FindResource", MethodAttributes.Public, typeof(object), new[] { typeof(object) }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ret);
            app.CreateType();
            Define(mb, "System.Windows.Controls.UserControl", typeof(object));
            Define(mb, "System.Windows.Controls.TextBlock", typeof(object));
            return Saved(ab);
        }

        private static Assembly Others()
        {
            AssemblyBuilder assembly;
            ModuleBuilder module = Module("NoWpf", out assembly);
            Type element = Define(module, "System.Windows.UIElement", typeof(object));
            TypeBuilder host = module.DefineType("System.Windows.Forms.Integration.ElementHost", TypeAttributes.Public, typeof(Control));
            host.DefineDefaultConstructor(MethodAttributes.Public);
            PropertyBuilder child = host.DefineProperty("Child", PropertyAttributes.None, element, null);
            child.SetGetMethod(Return(host.DefineMethod("get_Child", MethodAttributes.Public | MethodAttributes.SpecialName, element, Type.EmptyTypes), OpCodes.Ldnull));
            child.SetSetMethod(Return(host.DefineMethod("set_Child", MethodAttributes.Public | MethodAttributes.SpecialName, null, new[] { element }), OpCodes.Nop));
            host.CreateType();
            return Saved(assembly);
        }

        private static MethodBuilder Return(MethodBuilder method, OpCode value)
        {
            ILGenerator il = method.GetILGenerator();
            il.Emit(value);
            il.Emit(OpCodes.Ret);
            return method;
        }

        private static Type Define(ModuleBuilder module, string name, Type parent)
        {
            TypeBuilder type = module.DefineType(name, TypeAttributes.Public, parent);
            type.DefineDefaultConstructor(MethodAttributes.Public);
            return type.CreateType();
        }
    }
}
