using System;
using System.IO;
using Xunit;

// The programs read and write paths relative to the folder they run in, so tests change the
// current directory and must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh folder, filled from a sample folder, that is the current directory until disposed.</summary>
    public sealed class WorkFolder : IDisposable
    {
        private readonly string previous = Environment.CurrentDirectory;
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "t" + Guid.NewGuid().ToString("N"));

        public WorkFolder(string sample = null)
        {
            Directory.CreateDirectory(Path);
            if (sample != null)
                Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", sample), Path);
            Environment.CurrentDirectory = Path;
        }

        public string File(string relative) => System.IO.Path.Combine(Path, relative);

        private static void Copy(string from, string to)
        {
            foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                System.IO.File.Copy(file, file.Replace(from, to), true);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
