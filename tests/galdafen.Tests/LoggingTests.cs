/*
 * The logging system's public calls: LogManager, LogFilter, LogEntry, LogConfiguration and
 * ConfigManager, with the rules their levels, filters and files follow.
 */
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using galdafen.Configuration;
using galdafen.Logging;
using UnityEngine;
using Xunit;

namespace galdafen.Tests
{
    /// <summary>
    /// Several of these tests change the static LogManager and the shared
    /// LogConfiguration.Instance, so each one puts back what it changed in a finally block. The
    /// CollectionBehavior attribute in Session.cs keeps the tests from running in parallel, so no
    /// two of them touch that state at the same time.
    /// </summary>
    public class LoggingTests
    {
        [Fact]
        public void LogManager_WritesAtOrAboveEachLoggersLevelToTheBepInExLog()
        {
            using (var capture = new ConsoleCapture())
            {
                // Initialize comes before any GetLogger. After Shutdown in the finally block, the
                // last assertion expects GetLogger to throw InvalidOperationException.
                LogManager.Initialize(new ManualLogSource("test"));
                try
                {
                    // With the global level at Info, the Debug entry just below is dropped, while
                    // the Info and Error entries are written.
                    LogManager.SetGlobalMinimumLogLevel(LogLevel.Info);
                    ILogger net = LogManager.GetLogger("Net");
                    // Logger names ignore case, since "Net" and "net" give the same instance. The
                    // generic and the Type overloads give the same logger for one type.
                    Assert.Same(net, LogManager.GetLogger("net"));
                    Assert.Same(LogManager.GetLogger<LoggingTests>(), LogManager.GetLogger(typeof(LoggingTests)));

                    net.Debug("hidden debug");
                    net.Info("shown info");
                    // An error with an exception is written on one line, with " | Exception: " and
                    // the exception's message after the text.
                    net.Error("failed", new InvalidOperationException("bad state"));
                    // A category level overrides the global one for that logger, so with Net at
                    // Error the Warning that follows is not written.
                    LogManager.SetCategoryMinimumLogLevel("Net", LogLevel.Error);
                    net.Warning("quiet warning");
                    // A level set for a category that has no logger yet is applied when that
                    // logger is created later.
                    LogManager.SetCategoryMinimumLogLevel("Late", LogLevel.Fatal);
                    Assert.Equal(LogLevel.Fatal, LogManager.GetLogger("Late").MinimumLogLevel);
                    // This global call lowers Net to Trace even though Net's category level was
                    // Error, so "loud debug" is expected in the log.
                    LogManager.SetGlobalMinimumLogLevel(LogLevel.Trace);
                    net.Debug("loud debug");
                    // Trace has no BepInEx level of its own. The expected output writes it at
                    // Debug with a "[TRACE]" prefix.
                    net.Log(LogLevel.Trace, "fine trace");
                    // An entry at LogLevel.None with an empty message is expected to leave no line
                    // at BepInEx's Message level.
                    net.Log(LogLevel.None, "");
                    LogManager.FlushAll();
                }
                finally
                {
                    // Clearing the category levels matters because Configuration outlives this
                    // test, and the Net and Late levels would otherwise apply in later tests.
                    LogManager.Shutdown();
                    LogManager.Configuration.CategoryLogLevels.Clear();
                }

                string log = capture.Log.ToString();
                // The expected line is the BepInEx prefix with its padded level and source, then
                // the level name padded to seven characters, the bracketed category and the
                // message.
                Assert.Contains("[Info   :test] INFO    [Net]: shown info", log);
                Assert.Contains("[Error  :test] ERROR   [Net]: failed | Exception: bad state", log);
                Assert.Contains("[Debug  :test] DEBUG   [Net]: loud debug", log);
                Assert.Contains("[Debug  :test] [TRACE] TRACE   [Net]: fine trace", log);
                Assert.DoesNotContain("[Message", log);
                Assert.DoesNotContain("hidden debug", log);
                Assert.DoesNotContain("quiet warning", log);
                Assert.Throws<InvalidOperationException>(() => LogManager.GetLogger("Net"));
            }
        }

        [Fact]
        public void LegacyLevels_ConvertBothWays()
        {
            // The conversions lose detail. Trace goes out as Debug and comes back as Debug, and
            // None goes out as Minimal and comes back as Error.
            Assert.Equal(LoggingLevel.Debug, LogManager.ToLegacyLevel(LogLevel.Trace));
            Assert.Equal(LoggingLevel.Verbose, LogManager.ToLegacyLevel(LogLevel.Info));
            Assert.Equal(LoggingLevel.Normal, ConfigManager.ConvertToLegacyLevel(LogLevel.Warning));
            Assert.Equal(LoggingLevel.Minimal, ConfigManager.ConvertToLegacyLevel(LogLevel.None));
            Assert.Equal(LogLevel.Debug, LogManager.FromLegacyLevel(LoggingLevel.Debug));
            Assert.Equal(LogLevel.Info, LogManager.FromLegacyLevel(LoggingLevel.Verbose));
            Assert.Equal(LogLevel.Warning, ConfigManager.ConvertFromLegacyLevel(LoggingLevel.Normal));
            Assert.Equal(LogLevel.Error, ConfigManager.ConvertFromLegacyLevel(LoggingLevel.Minimal));
        }

        [Fact]
        public void LogFilter_DropsByLevelAndCategoryWithExclusionWinning()
        {
            // ShouldFilter returning true means the entry is dropped, so here a Debug entry falls
            // below the Info minimum.
            var filter = new LogFilter { MinimumLevel = LogLevel.Info };
            Assert.True(filter.ShouldFilter(new LogEntry(LogLevel.Debug, "m", "Net")));
            Assert.False(filter.ShouldFilter(new LogEntry(LogLevel.Info, "m", "Net")));

            // Once any category is included, categories not on the list are dropped, as "Audio"
            // shows. Names match without regard to case, and an exclusion wins over an inclusion:
            // "UI" is dropped because "ui" was excluded.
            filter.IncludeCategory("Net");
            filter.IncludeCategory("UI");
            filter.ExcludeCategory("ui");
            Assert.False(filter.ShouldFilter(new LogEntry(LogLevel.Info, "m", "net")));
            Assert.True(filter.ShouldFilter(new LogEntry(LogLevel.Info, "m", "Audio")));
            Assert.True(filter.ShouldFilter(new LogEntry(LogLevel.Info, "m", "UI")));
        }

        [Fact]
        public void LogFilter_PlainPatternsMatchCaseSensitiveSubstrings()
        {
            var filter = new LogFilter();
            // Plain patterns are case-sensitive substrings. "Window open" is dropped by the
            // exclusion even though it contains "open". "window open" is kept. "window shut" is
            // dropped because no include pattern matches it.
            filter.AddExcludePattern("Window");
            filter.AddIncludePattern("open");
            Assert.True(filter.ShouldFilter(new LogEntry(LogLevel.Error, "Window open")));
            Assert.False(filter.ShouldFilter(new LogEntry(LogLevel.Error, "window open")));
            Assert.True(filter.ShouldFilter(new LogEntry(LogLevel.Error, "window shut")));
        }

        [Fact]
        public void LogFilter_RegexPatternsIgnoreCaseAndSkipInvalidOnes()
        {
            var filter = new LogFilter();
            // This pattern is added before UseRegex is set, yet it still matches as a regular
            // expression, so patterns are read according to UseRegex when an entry is checked.
            // Matching also ignores case, as "Time out" shows.
            filter.AddExcludePattern("time.?out");
            filter.UseRegex = true;
            // The invalid pattern "([" throws nothing and matches nothing, so "([ fine" is kept
            // and not treated as a literal substring.
            filter.AddExcludePattern("([");
            Assert.True(filter.ShouldFilter(new LogEntry(LogLevel.Error, "Time out")));
            Assert.False(filter.ShouldFilter(new LogEntry(LogLevel.Error, "([ fine")));

            // Once an include pattern exists, entries must match it: "NET up" matches "^net"
            // without regard to case and is kept, while "up net" does not match and is dropped.
            filter.AddIncludePattern("^net");
            Assert.False(filter.ShouldFilter(new LogEntry(LogLevel.Error, "NET up")));
            Assert.True(filter.ShouldFilter(new LogEntry(LogLevel.Error, "up net")));
        }

        [Fact]
        public void LogEntry_FormatsTheLongAndTheShortLayout()
        {
            // The long layout is a millisecond timestamp, the level padded to seven characters,
            // the thread id, the category and the message. The short layout drops the timestamp
            // and the thread id.
            var plain = new LogEntry(LogLevel.Warning, "lost", "Net");
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} WARNING \[Thread:\d+\] \[Net\]: lost$", plain.ToString());
            Assert.Equal("WARNING [Net]: lost", plain.ToShortString());

            // A null category becomes "Default" and a null message becomes empty. The long form
            // puts the exception and its stack trace on lines of their own, while the short form
            // joins them with " | ".
            var failed = new LogEntry(LogLevel.Error, null, null, new InvalidOperationException("bad"));
            Assert.Contains("ERROR   [Thread:", failed.ToString());
            Assert.Contains("[Default]: " + Environment.NewLine + "Exception: bad" + Environment.NewLine + "StackTrace: ", failed.ToString());
            Assert.Equal("ERROR   [Default]:  | Exception: bad", failed.ToShortString());
        }

        [Fact]
        public void LogConfiguration_KeepsCategoryLevelsAndRoundTripsThroughAFile()
        {
            // The configuration is a singleton shared with the other tests, so the finally block
            // puts back the default level, the filter's level and IncludeThreadIds, and clears the
            // category levels.
            var config = LogConfiguration.Instance;
            string path = Path.GetTempFileName();
            LogLevel savedDefault = config.DefaultMinimumLogLevel;
            try
            {
                config.SetCategoryLogLevel("Net", LogLevel.Debug);
                // A blank category name is ignored, which is why only Net is stored.
                config.SetCategoryLogLevel(" ", LogLevel.Fatal);
                // Lookup ignores case, and a category with no level of its own falls back to
                // DefaultMinimumLogLevel.
                Assert.Equal(LogLevel.Debug, config.GetCategoryLogLevel("NET"));
                Assert.Equal(savedDefault, config.GetCategoryLogLevel("Audio"));
                Assert.Single(config.CategoryLogLevels);

                config.DefaultMinimumLogLevel = LogLevel.Error;
                config.IncludeThreadIds = true;
                Assert.True(config.SaveToFile(path));
                config.SetCategoryLogLevel("Net", LogLevel.Fatal);
                config.DefaultMinimumLogLevel = LogLevel.Info;
                config.IncludeThreadIds = false;

                // Loading brings back the saved values, and loading the default level also sets
                // Filter.MinimumLevel.
                Assert.True(config.LoadFromFile(path));
                Assert.Equal(LogLevel.Debug, config.GetCategoryLogLevel("Net"));
                Assert.Equal(LogLevel.Error, config.DefaultMinimumLogLevel);
                Assert.Equal(LogLevel.Error, config.Filter.MinimumLevel);
                Assert.True(config.IncludeThreadIds);

                // Values that do not parse leave the current settings as they are, and the load
                // still returns true. A missing file returns false.
                File.WriteAllText(path, "DefaultMinimumLogLevel=Loud\nCategoryLogLevel:Net=Quiet\n");
                Assert.True(config.LoadFromFile(path));
                Assert.Equal(LogLevel.Error, config.DefaultMinimumLogLevel);
                Assert.Equal(LogLevel.Debug, config.GetCategoryLogLevel("Net"));
                Assert.False(config.LoadFromFile(path + ".missing"));
            }
            finally
            {
                config.CategoryLogLevels.Clear();
                config.DefaultMinimumLogLevel = savedDefault;
                config.Filter.MinimumLevel = savedDefault;
                config.IncludeThreadIds = false;
                File.Delete(path);
            }
        }

        [Fact]
        public void ConfigManager_BindsItsEntriesAndSavesTheToggleKeyAndLogLevel()
        {
            // A unique file name keeps runs from reading each other's config.
            string path = Path.Combine(Path.GetTempPath(), "dorvolin-" + Guid.NewGuid() + ".cfg");
            using (var capture = new ConsoleCapture())
            {
                // Binding the entries writes them to the file straight away, with their defaults.
                ConfigManager.Initialize(new ConfigFile(path, false));
                Assert.Contains("IncludeThreadIds = False", File.ReadAllText(path));
                LogManager.Initialize(new ManualLogSource("test"));
                try
                {
                    ConfigManager.SetToggleKey(KeyCode.F5);
                    // SetLogLevel updates both LogManager's default level and the loggers it hands
                    // out.
                    ConfigManager.SetLogLevel(LogLevel.Fatal);
                    Assert.Equal(LogLevel.Fatal, LogManager.Configuration.DefaultMinimumLogLevel);
                    Assert.Equal(LogLevel.Fatal, LogManager.GetLogger("Config").MinimumLogLevel);
                }
                finally
                {
                    LogManager.Shutdown();
                }

                // A fresh ConfigFile on the same path reads back F5 and Fatal, which shows that
                // the setters saved to disk.
                ConfigManager.Initialize(new ConfigFile(path, false));
                Assert.Equal(KeyCode.F5, ConfigManager.GetToggleKey());
                Assert.Equal(LogLevel.Fatal, ConfigManager.GetLogLevel());
                Assert.Throws<ArgumentNullException>(() => ConfigManager.Initialize(null));
                File.Delete(path);
            }
        }
    }
}
