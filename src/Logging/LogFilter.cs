/*
 * Decides whether a LogEntry should be dropped. It checks, in order, the entry's level, its
 * category against the exclude and include sets, and its message against the exclude and include
 * patterns. Patterns match as case-sensitive substrings, or, when UseRegex is on, as
 * case-insensitive regular expressions built on the first check that needs them. Exclusions always
 * win over inclusions. A non-empty include list acts as an allow-list, so anything matching none
 * of its entries is dropped.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace galdafen.Logging
{
    /// <summary>
    /// Filter for log entries based on various criteria.
    /// </summary>
    public class LogFilter
    {
        /// <summary>
        /// The pattern strings are the source the regex lists below are rebuilt from whenever
        /// compilation is due.
        /// </summary>
        private readonly List<string> _excludePatterns = new List<string>();
        private readonly List<string> _includePatterns = new List<string>();
        private readonly List<Regex> _excludeRegexes = new List<Regex>();
        private readonly List<Regex> _includeRegexes = new List<Regex>();
        /// <summary>
        /// Category sets compare names ignoring case and ignore duplicates.
        /// </summary>
        private readonly HashSet<string> _excludedCategories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _includedCategories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Entries below this level are dropped. The default is Warning, so Trace, Debug and Info
        /// are dropped unless the level is lowered.
        /// </summary>
        private LogLevel _minimumLevel = LogLevel.Warning;
        private bool _useRegex;
        /// <summary>
        /// Set when patterns change or regex mode is switched on, and cleared after CompileRegexes
        /// runs, so regexes are built once per change rather than once per message.
        /// </summary>
        private bool _regexesNeedCompiling;
        
        // Better flags to avoid unnecessary filtering when no patterns exist
        private bool _hasExcludePatterns => _excludePatterns.Count > 0;
        private bool _hasIncludePatterns => _includePatterns.Count > 0;
        private bool _hasExcludedCategories => _excludedCategories.Count > 0;
        private bool _hasIncludedCategories => _includedCategories.Count > 0;

        /// <summary>
        /// Gets or sets the minimum log level that should be logged.
        /// </summary>
        public LogLevel MinimumLevel
        {
            get => _minimumLevel;
            set => _minimumLevel = value;
        }

        /// <summary>
        /// Gets or sets whether to use regex for pattern matching.
        /// </summary>
        public bool UseRegex
        {
            get => _useRegex;
            set
            {
                if (_useRegex != value)
                {
                    _useRegex = value;
                    // Switching regex mode on marks the lists for compiling. Switching it off
                    // clears the mark, and the compiled lists are not read while regex mode is
                    // off.
                    _regexesNeedCompiling = _useRegex;
                }
            }
        }

        /// <summary>
        /// Adds a pattern to exclude from logging.
        /// </summary>
        public void AddExcludePattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return;

            _excludePatterns.Add(pattern);
            // Duplicate patterns are kept. Adding a pattern in regex mode makes both regex lists
            // rebuild at the next check.
            _regexesNeedCompiling = _useRegex;
        }

        /// <summary>
        /// Adds a pattern to include in logging.
        /// </summary>
        public void AddIncludePattern(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern))
                return;

            _includePatterns.Add(pattern);
            _regexesNeedCompiling = _useRegex;
        }

        /// <summary>
        /// Excludes a specific category from logging.
        /// </summary>
        public void ExcludeCategory(string category)
        {
            if (string.IsNullOrWhiteSpace(category))
                return;

            _excludedCategories.Add(category);
        }

        /// <summary>
        /// Includes a specific category in logging.
        /// </summary>
        public void IncludeCategory(string category)
        {
            if (string.IsNullOrWhiteSpace(category))
                return;

            // Once any category is included, entries from every other category are dropped.
            _includedCategories.Add(category);
        }

        /// <summary>
        /// Clears all filters.
        /// </summary>
        public void ClearFilters()
        {
            _excludePatterns.Clear();
            _includePatterns.Clear();
            _excludeRegexes.Clear();
            _includeRegexes.Clear();
            _excludedCategories.Clear();
            _includedCategories.Clear();
            // MinimumLevel and UseRegex are left unchanged; only patterns and categories are
            // cleared.
            _regexesNeedCompiling = false;
        }

        /// <summary>
        /// Determines whether a log entry should be filtered (not logged).
        /// </summary>
        public bool ShouldFilter(LogEntry entry)
        {
            // True means drop, and a null entry is always dropped.
            if (entry == null)
                return true;

            // Check minimum level - this is the most efficient check
            if (entry.Level < MinimumLevel)
                return true;

            // Fast category checks using HashSet (O(1) lookup)
            if (!string.IsNullOrEmpty(entry.Category))
            {
                // Exclusion is checked before inclusion, so a category that is in both sets is
                // dropped.
                if (_hasExcludedCategories && _excludedCategories.Contains(entry.Category))
                    return true;

                if (_hasIncludedCategories && !_includedCategories.Contains(entry.Category))
                    return true;
            }

            // Early return if no message-based filtering is configured
            if (!_hasExcludePatterns && !_hasIncludePatterns)
                return false;
                
            // Early return if there's no message to filter
            if (string.IsNullOrEmpty(entry.Message))
                return false;

            // Compile regexes only when needed and if there are patterns to use
            if (_useRegex && _regexesNeedCompiling)
            {
                // Compiling happens here rather than when patterns are added, so adding several
                // patterns costs one rebuild. An empty message never reaches this point; it was
                // kept above even when include patterns exist.
                CompileRegexes();
                _regexesNeedCompiling = false;
            }

            // Check exclude patterns first (usually faster to reject early)
            if (_useRegex)
            {
                // Example in regex mode: the pattern "time.?out" drops both "Timeout" and "time
                // out", because IgnoreCase is set.
                foreach (var regex in _excludeRegexes)
                {
                    if (regex.IsMatch(entry.Message))
                        return true;
                }

                // Uses the compiled count, not the pattern count, so if every include pattern
                // failed to compile, no include restriction applies in regex mode.
                if (_includeRegexes.Count > 0)
                {
                    bool matches = false;
                    foreach (var regex in _includeRegexes)
                    {
                        if (regex.IsMatch(entry.Message))
                        {
                            matches = true;
                            break;
                        }
                    }

                    if (!matches)
                        return true;
                }
            }
            else
            {
                foreach (var pattern in _excludePatterns)
                {
                    // string.Contains is ordinal, so "Window" does not match "window". Example:
                    // with "cooldown" excluded, "Ability cooldown 2s" is dropped.
                    if (entry.Message.Contains(pattern))
                        return true;
                }

                if (_hasIncludePatterns)
                {
                    bool matches = false;
                    foreach (var pattern in _includePatterns)
                    {
                        if (entry.Message.Contains(pattern))
                        {
                            matches = true;
                            break;
                        }
                    }

                    if (!matches)
                        return true;
                }
            }

            // Reaching this point means every configured check passed, so the entry is kept.
            return false;
        }

        /// <summary>
        /// Compiles regex patterns for more efficient matching
        /// </summary>
        private void CompileRegexes()
        {
            if (!_useRegex)
                return;

            _excludeRegexes.Clear();
            _includeRegexes.Clear();

            foreach (var pattern in _excludePatterns)
            {
                try
                {
                    // Patterns that are not valid regular expressions are skipped, so in regex
                    // mode they match nothing. RegexOptions.Compiled makes each regex slower to
                    // build but faster to match.
                    _excludeRegexes.Add(new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled));
                }
                catch (Exception)
                {
                    // Ignore invalid regex patterns
                }
            }

            foreach (var pattern in _includePatterns)
            {
                try
                {
                    _includeRegexes.Add(new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled));
                }
                catch (Exception)
                {
                    // Ignore invalid regex patterns
                }
            }
        }
    }
}
