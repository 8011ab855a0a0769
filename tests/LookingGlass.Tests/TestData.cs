using System.Diagnostics;
using Xunit;

namespace LookingGlass.Tests
{
    /// <summary>The committed inputs, and the JDK tools that check what the library writes.</summary>
    internal static class TestData
    {
        public static string Path(string name) => System.IO.Path.Combine(AppContext.BaseDirectory, "Data", name);

        /// <summary>The run's temporary directories sit under one root, removed when the run ends.</summary>
        private static readonly Lazy<string> Root = new Lazy<string>(() =>
        {
            string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "lg-" + Guid.NewGuid().ToString("N"));
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => { try { Directory.Delete(root, true); } catch (IOException) { } };
            return root;
        });

        public static string TempDir()
        {
            string dir = System.IO.Path.Combine(Root.Value, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Compiles one Java source for release 17 (with -g when debug) into a new temporary directory, which it returns.</summary>
        public static string Compile(string className, string source, bool debug = true)
        {
            string dir = TempDir();
            string file = System.IO.Path.Combine(dir, className + ".java");
            File.WriteAllText(file, source);
            Run("javac", debug ? "-g" : "-g:source,lines", "--release", "17", "-d", dir, file);
            return dir;
        }

        /// <summary>Runs a JDK tool and returns what it printed; fails the test when it does not exit 0.</summary>
        public static string Run(string tool, params string[] args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(tool) { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string arg in args) psi.ArgumentList.Add(arg);
            using Process p = Process.Start(psi);
            string output = p.StandardOutput.ReadToEnd();
            string error = p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, tool + " failed: " + error + output);
            return output;
        }

        /// <summary>javap -v -p of a class file's bytes.</summary>
        public static string Javap(byte[] classBytes)
        {
            string file = System.IO.Path.Combine(TempDir(), "C.class");
            File.WriteAllBytes(file, classBytes);
            return Run("javap", "-v", "-p", file);
        }
    }
}
