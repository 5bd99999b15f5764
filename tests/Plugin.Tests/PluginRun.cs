using System;
using System.IO;
using FrontHost;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App;
using Plugin.App.Services.Configs;
using Polly.Utilities;
using Serilog;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>
    /// The host example's front program on a copy of its sample data, with the plugin started and
    /// its server pointed at a KitchenPeer; what the front program prints is kept in Output.
    /// </summary>
    public sealed class PluginRun : IDisposable
    {
        public const string GroupId = "b3e0d4a2-5c6f-4e8a-9d7b-1a2c3e4f5a60";
        public const string OrderId = "5a3d6e7f-8091-42a3-b4b5-c6d7e8f90a1b";

        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public PluginRun(bool start = true)
        {
            Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            foreach (var file in Directory.GetFiles("sample"))
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));

            Console.SetOut(TextWriter.Synchronized(_output));
            Front = new FrontProgram(Folder);
            File.WriteAllText(Path.Combine(DataDirectory, "minetra_config.xml"),
                $"<MineTraConfig><Server>{Peer.Url}</Server><Token>{GroupId}</Token></MineTraConfig>");

            if (start)
                Plugin = new MineTraPlugin(Front, Front, Front);
        }

        public KitchenPeer Peer { get; } = new KitchenPeer();

        public string Folder { get; }

        public FrontProgram Front { get; }

        public MineTraPlugin Plugin { get; }

        public string DataDirectory => Front.GetDataStorageDirectoryPath();

        public string Output => _output.ToString();

        public string Log
        {
            get
            {
                using (var stream = new FileStream(Path.Combine(DataDirectory, "minetra.log"), FileMode.Open,
                           FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// A configuration service of its own, with an empty cache, on this run's data folder.
        /// </summary>
        public MineTraConfigurationService NewConfigurationService()
        {
            return new MineTraConfigurationService(Front,
                new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))), Front,
                new LoggerConfiguration().CreateLogger());
        }

        /// <summary>
        /// Until Dispose, a retry goes again at once instead of after its wait.
        /// </summary>
        public void RetryAtOnce()
        {
            SystemClock.Sleep = (timeSpan, token) => { };
        }

        public void Dispose()
        {
            SystemClock.Reset();
            Plugin?.Dispose();
            Peer.Dispose();
            Console.SetOut(_console);
            Directory.Delete(Folder, true);
        }
    }
}
