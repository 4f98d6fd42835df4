using System;
using System.IO;
using System.Text.Json;

namespace GenICamFwUpdateGui
{
    /// <summary>
    /// The program's settings, read from appsettings.json beside the program each time one is
    /// created.
    /// </summary>
    class AppSettings
    {
        /// <summary>
        /// How long a camera search waits for answers.
        /// </summary>
        public uint FindTimeoutMs { get; }

        public AppSettings()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "appsettings.json");

            using var settings = JsonDocument.Parse(File.ReadAllText(path));

            FindTimeoutMs = settings.RootElement.GetProperty("FindTimeoutMs").GetUInt32();
        }
    }
}
