/*
 * Compiles a small plugin assembly from source at run time into a temporary folder, next to a
 * copied non-plugin DLL and a text file. It checks that PluginManager loads only that assembly.
 * The compiled class implements no interface. It has a method with the long marker name that
 * returns its plugin type, and, by the assertions, the manager takes its name, version and unique
 * id from the other methods. Calls are then dispatched by method name and id.
 */
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using PluginBase;
using TeamSIPHelper;
using Xunit;

namespace Tests
{
    public class PluginBaseTests
    {
        [Fact]
        public void LoadsPluginsOfAFolderAndIgnoresOtherDlls()
        {
            string folder = Path.Combine(Path.GetTempPath(), "plugins-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // References the assembly that defines IPlugin, so the compiled source can use
            // PluginBase.Plugin.
            var parameters = new CompilerParameters(new[] { typeof(IPlugin).Assembly.Location },
                Path.Combine(folder, "SamplePlugin.dll"));
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
                "namespace SamplePlugin { public class PluginImpl {" +
                " public System.Enum PluginType_8778DB2A_15FD_441E_AD47_B8DADE876F69() { return PluginBase.Plugin.PluginType.EventConnector; }" +
                " public int GetVersion() { return 3; } public int GetCapabilities() { return PluginBase.Plugin.Cap2; }" +
                " public string GetPluginName() { return \"Sample\"; } public string GetUniqueId() { return \"sample-id\"; } } }");
            Assert.False(compiled.Errors.HasErrors);
            // A real .NET assembly that is not a plugin. LoadPlugins must skip it, as well as the
            // text file, and count 1.
            File.Copy(typeof(Jid).Assembly.Location, Path.Combine(folder, "TeamSIPHelper.dll"));
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "not a plugin");

            var manager = new PluginManager();
            Assert.Equal(1, manager.LoadPlugins(folder));
            PluginInfo info = manager.GetPlugin("sample-id");
            Assert.Equal("Sample", info.Name);
            Assert.Equal(3, info.Version);
            Assert.Single(manager.GetPluginsForType(Plugin.PluginType.EventConnector));
            Assert.Equal("Sample", manager.Call("sample-id", "GetPluginName"));
            // Call invokes a method by name and returns its result. An unknown method name throws
            // PluginException.
            Assert.Throws<PluginException>(() => manager.Call("sample-id", "NoSuchMethod"));
            // A folder that does not exist gives -1 rather than 0 or an exception.
            Assert.Equal(-1, new PluginManager().LoadPlugins(Path.Combine(folder, "missing")));
        }
    }
}
