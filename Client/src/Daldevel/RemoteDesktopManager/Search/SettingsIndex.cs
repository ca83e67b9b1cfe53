using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Search
{
    /// <summary>
    /// Represents a searchable setting entry in the preferences.
    /// </summary>
    public sealed class SettingEntry
    {
        /// <summary>
        /// Unique identifier for this setting (e.g., "rdp.certificate-validation").
        /// </summary>
        public required string Id { get; init; }

        /// <summary>
        /// User-visible setting name/title.
        /// </summary>
        public required string Title { get; init; }

        /// <summary>
        /// Detailed description for help/info panels.
        /// </summary>
        public string Description { get; init; }

        /// <summary>
        /// Search keywords for better discoverability.
        /// </summary>
        public required string[] Keywords { get; init; }

        /// <summary>
        /// Hierarchical path (e.g., "Connections / RDP").
        /// </summary>
        public required string CategoryPath { get; init; }

        /// <summary>
        /// Function to navigate to this settings controller and scroll to the option.
        /// </summary>
        public required Func<BasePreferencesViewController> NavigateToController { get; init; }

        /// <summary>
        /// Action to highlight the control corresponding to this setting.
        /// </summary>
        public required Action HighlightAction { get; init; }

        /// <summary>
        /// Icon to display in category/search results.
        /// </summary>
        public NSImage Icon { get; init; }

        /// <summary>
        /// Optional index within TabViewController's HierarchicalSubPage to select.
        /// </summary>
        public uint? SubpageIndex { get; init; }
    }

    /// <summary>
    /// Result of a search query with relevance scoring.
    /// </summary>
    public sealed class SettingSearchResult(SettingEntry entry, int relevanceScore)
    {

        /// <summary>
        /// A higher score means a better match. Only scores of at least 30 ever reach a result.
        /// </summary>
        public SettingEntry Entry { get; } = entry;
        public int RelevanceScore { get; } = relevanceScore;
    }

    /// <summary>
    /// Core search index for settings, scored by title and keyword matches.
    /// Thread-safe.
    /// </summary>
    public sealed class SettingsIndex
    {
        /// <summary>
        /// All access goes through lockObject, because registration and search may run on different
        /// threads.
        /// </summary>
        private readonly List<SettingEntry> entries = [];
        private readonly object lockObject = new();

        /// <summary>
        /// Registers a new setting entry with its search keywords.
        /// </summary>
        public void Register(SettingEntry entry)
        {
            lock (lockObject)
            {
                // The first entry with a given Id wins, and later duplicates are ignored rather
                // than replacing it. The check is a linear scan.
                if (entries.Any(e => e.Id == entry.Id))
                {
                    // Already registered, skip
                    return;
                }
                entries.Add(entry);
            }
        }

        /// <summary>
        /// Unregisters all settings with the specified ID prefix (e.g., "plugin-myplugin.").
        /// </summary>
        public void UnregisterByPrefix(string idPrefix)
        {
            lock (lockObject)
            {
                // The prefix match is ordinal, so it is case-sensitive.
                entries.RemoveAll(e => e.Id.StartsWith(idPrefix, StringComparison.Ordinal));
            }
        }

        /// <summary>
        /// Searches for settings matching the query.
        /// Returns results sorted by relevance score (highest first).
        /// </summary>
        public IReadOnlyList<SettingSearchResult> Search(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return Array.Empty<SettingSearchResult>();
            }

            // Only spaces separate terms. Tabs and other whitespace stay inside a term.
            string normalizedQuery = query.Trim().ToLowerInvariant();
            string[] queryTerms = normalizedQuery.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            lock (lockObject)
            {
                // The list is built inside the lock, so callers get a snapshot that is not
                // affected by later registration.
                var results = entries
                    .Select(entry => new
                    {
                        Entry = entry,
                        Score = CalculateRelevanceScore(entry, queryTerms)
                    })
                    .Where(x => x.Score >= 30)
                    .OrderByDescending(x => x.Score)
                    .Select(x => new SettingSearchResult(x.Entry, x.Score))
                    .ToList();

                return results;
            }
        }

        /// <summary>
        /// Scores add up over the terms. For example, "remote" against the title "remote desktop"
        /// with keyword "remote" scores 50 + 40 = 90. A second term found elsewhere in the title
        /// adds 30 more.
        /// </summary>
        private int CalculateRelevanceScore(SettingEntry entry, string[] queryTerms)
        {
            int score = 0;
            string titleLower = entry.Title.ToLowerInvariant();

            foreach (string term in queryTerms)
            {
                // Exact title match (highest score)
                if (titleLower == term)
                {
                    score += 100;
                }
                // Title starts with term (high score)
                else if (titleLower.StartsWith(term, StringComparison.Ordinal))
                {
                    score += 50;
                }
                // Title contains term somewhere (medium score)
                else if (titleLower.Contains(term))
                {
                    score += 30;
                }

                // Exact keyword match (high score) - using case-insensitive ordinal comparison
                if (entry.Keywords.Any(k => k.Equals(term, StringComparison.OrdinalIgnoreCase)))
                {
                    score += 40;
                }
            }

            return score;
        }
    }

    /// <summary>
    /// Helper for preferences controllers to register controls without repetitive boilerplate.
    /// </summary>
    public sealed class SettingsRegistrationHelper(
        SettingsIndex index,
        BasePreferencesViewController controller,
        NSImage icon,
        string categoryPath,
        uint? subpageIndex = null)
    {
        /// <summary>
        /// Holds shared context so that every setting on one page gets the same controller, icon,
        /// category and subpage.
        /// </summary>
        private readonly SettingsIndex index = index;
        private readonly BasePreferencesViewController controller = controller;
        private readonly NSImage icon = icon;
        private readonly string categoryPath = categoryPath;
        private readonly uint? subpageIndex = subpageIndex;

        /// <summary>
        /// Registers a checkbox control for drill-down navigation.
        /// </summary>
        public void Register(string id, string title)
        {
            // Ids that are already registered are ignored by the index, so calling this again for
            // the same Id has no effect.
            string[] keywords = GenerateKeywordsFromTitle(title);

            index.Register(new SettingEntry
            {
                Id = id,
                Title = title,
                Description = null,
                Keywords = keywords,
                CategoryPath = categoryPath,
                Icon = icon,
                NavigateToController = () => controller,
                HighlightAction = () => controller.HighlightControlByTitle(title),
                SubpageIndex = subpageIndex
            });
        }

        /// <summary>
        /// Generates search keywords from a title by extracting significant words.
        /// </summary>
        private static string[] GenerateKeywordsFromTitle(string title)
        {
            if (string.IsNullOrWhiteSpace(title))
            {
                return [];
            }

            // Split by common delimiters and filter significant words
            char[] delimiters = [' ', '/', '-', '(', ')', '[', ']', '{', '}', ',', '.', ':', ';'];
            string[] words = title.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

            var keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (string word in words)
            {
                // Words shorter than 3 characters are dropped. For example, "Use SSH key (v2)"
                // yields "use", "ssh" and "key".
                string normalized = word.Trim().ToLowerInvariant();
                
                // Skip short words
                if (normalized.Length < 3)
                {
                    continue;
                }

                keywords.Add(normalized);
            }

            // The HashSet removes duplicate words, and their order in the array is not defined.
            return [.. keywords];
        }
    }
}
