using System;
using System.IO;
using System.Text;

namespace BaseGeoDataOnline.BLL
{
    /// <summary>
    /// The native runtime writes its messages to the process's console, which ArcMap does not
    /// show. Once, before the first ArcObjects-heavy step, that output is sent to the file named by
    /// GEOBASEDATA_DIAGNOSTICS, where RecordRepository's trace goes too; without it nothing changes.
    /// </summary>
    public static class NativeRuntimeOutput
    {
        private static bool _configured;

        public static void EnsureConfigured()
        {
            if (_configured) return;
            _configured = true;
            var path = Environment.GetEnvironmentVariable("GEOBASEDATA_DIAGNOSTICS");
            if (string.IsNullOrEmpty(path)) return;
            var writer = TextWriter.Synchronized(new AppendWriter(path));
            Console.SetOut(writer);
            Console.SetError(writer);
        }

        /// <summary>
        /// Appends each write and closes the file again, so the trace can append to it as well;
        /// like the trace, a failed write is dropped.
        /// </summary>
        private sealed class AppendWriter : TextWriter
        {
            private readonly string _path;
            public AppendWriter(string path) { _path = path; }
            public override Encoding Encoding => Encoding.UTF8;
            public override void Write(char value) { Write(value.ToString()); }
            public override void Write(string value)
            {
                try { File.AppendAllText(_path, value); } catch { }
            }
        }
    }
}
