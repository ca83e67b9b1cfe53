/*
 * Looks up display text for UI controls and string codes across an ordered list of ResourceManager
 * instances, and collects the codes that have no translation. Callers register managers,
 * optionally at the front, or replace the whole list with ForceOverride. GetTranslationWithNull
 * then tries each manager in turn: first the full code, then prefix-swapped variants and shared
 * resources, and finally retries with a trailing digit removed. Control translation qualifies
 * codes with the parent's type name and walks up its base types. Missing entries are recorded on
 * the ITranslationRoot, so that on a development machine ShowTranslationErrors can format them as
 * resx data entries, copy them to the clipboard and display them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Localizations
{
    /// <summary>
    /// Instance state is only the ordered manager list and the forced override; prefix parsing and
    /// error reporting helpers are static.
    /// </summary>
    public class LocalizationSource
    {
        /// <summary>
        /// Search order for lookups: index 0 is tried first, so RegisterResourceManager with
        /// overridePriority puts a manager ahead of all earlier ones.
        /// </summary>
        private readonly List<ResourceManager> resources = new List<ResourceManager>();

        public static CultureInfo CurrentCulture => CultureInfo.CurrentCulture;

        public static LocalizationSource Default { get; set; }

        public static bool IsDevelopmentComputer { get; set; }

        public static string Space => " ";

        /// <summary>
        /// Setting this discards every registered manager and leaves the new one as the only entry;
        /// later RegisterResourceManager calls add to that list.
        /// </summary>
        public ResourceManager ForceOverride
        {
            get => forceOverride;

            set
            {
                forceOverride = value;

                resources.Clear();
                resources.Add(forceOverride);
            }
        }

        /// <summary>
        /// Returns a copy, so callers can't reorder or edit the search list through it.
        /// </summary>
        public ResourceManager[] Resources => resources.ToArray();

        protected const string BrowseText = "...";

        private const string SpaceValue = " ";

        /// <summary>
        /// Strips a known control prefix, e.g. "butSave" gives "Save" and "gbOptions" gives
        /// "Options". Names containing '_' or without a listed prefix give null. Unlike GetPrefix,
        /// "pnl" is not in this list, so "pnlMain" gives null here.
        /// </summary>
        public static string GetNameWithoutPrefix(string code)
        {
            if (code.Contains('_'))
            {
                return null;
            }

            if (code.StartsWith("lbl", StringComparison.Ordinal) ||
                code.StartsWith("but", StringComparison.Ordinal) ||
                code.StartsWith("mnu", StringComparison.Ordinal) ||
                code.StartsWith("col", StringComparison.Ordinal) ||
                code.StartsWith("chk", StringComparison.Ordinal))
            {
                return code[3..];
            }

            if (code.StartsWith("gb", StringComparison.Ordinal) ||
                code.StartsWith("tp", StringComparison.Ordinal) ||
                code.StartsWith("rb", StringComparison.Ordinal))
            {
                return code[2..];
            }

            return null;
        }

        /// <summary>
        /// Splits a code into prefix and remainder: "lblHost" returns "lbl" with nameWithoutPrefix
        /// "Host", and "tpGeneral" returns "tp" with "General". A '_' in the code or an unlisted
        /// prefix yields null for both.
        /// </summary>
        public static string GetPrefix(string code, out string nameWithoutPrefix)
        {
            if (code.Contains('_'))
            {
                nameWithoutPrefix = null;
                return null;
            }

            if (code.StartsWith("lbl", StringComparison.Ordinal) ||
                code.StartsWith("but", StringComparison.Ordinal) ||
                code.StartsWith("mnu", StringComparison.Ordinal) ||
                code.StartsWith("col", StringComparison.Ordinal) ||
                code.StartsWith("chk", StringComparison.Ordinal) ||
                code.StartsWith("pnl", StringComparison.Ordinal))
            {
                nameWithoutPrefix = code[3..];
                return code[..3];
            }

            if (code.StartsWith("gb", StringComparison.Ordinal) ||
                code.StartsWith("tp", StringComparison.Ordinal) ||
                code.StartsWith("rb", StringComparison.Ordinal))
            {
                nameWithoutPrefix = code[2..];
                return code[..2];
            }

            nameWithoutPrefix = null;
            return null;
        }

        /// <summary>
        /// Depth-first walk that appends the errors of every descendant implementing
        /// ITranslationRoot. The control passed in is not itself checked, only its children and
        /// their subtrees. result is the accumulator shared across the recursion.
        /// </summary>
        public static void GetTranslationErrors(IControlWrapper control, List<TranslationErrorItem> result)
        {
            if (control == null)
            {
                return;
            }

            foreach (var c in control.Controls)
            {
                if (c.Control is ITranslationRoot translationRoot && translationRoot.TranslationErrors.Length != 0)
                {
                    result.AddRange(translationRoot.TranslationErrors);
                }

                GetTranslationErrors(c, result);
            }
        }

        public static void ShowTranslationErrors(TranslationErrorItem[] translationErrorItems)
        {
            // Does nothing unless IsDevelopmentComputer is set and there is at least one item.
            if (IsDevelopmentComputer && !ArrayUtils.IsNullOrEmpty(translationErrorItems))
            {
                translationErrorItems = translationErrorItems.Distinct().ToArray();

                // Every item with a recognised prefix is renamed to the "lbl" form, so the same text found under "butX" and
                // "lblX" can collapse into one entry on the second Distinct.
                translationErrorItems.ForEach(e =>
                {
                    var prefix = GetNameWithoutPrefix(e.ControlName);

                    // The ControlName is overwritten on the item object itself, the same object
                    // the caller passed in, e.g. "gbOptions" becomes "lblOptions".
                    e.ControlName = prefix == null ? e.ControlName : "lbl" + prefix;
                });

                translationErrorItems = translationErrorItems.Distinct().ToArray();

                var sb = new StringBuilder();

                // First section: items with real default text, written as resx entries whose value
                // is the escaped text.
                foreach (var translationError in translationErrorItems)
                {
                    if (translationError.ControlName != translationError.DefaultText)
                    {
                        // "&", "<", ">" and quotes are escaped so the value stays valid XML inside the resx entry.
                        var value = string.Format("  <data name=\"{0}\" xml:space=\"preserve\">\n  <value>{1}</value>\n</data>", translationError.ControlName, translationError.DefaultText.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;"));
                        sb.AppendLine(value);
                    }
                }

                // Second section, after a single separator line: items whose DefaultText equals
                // ControlName. The TranslationErrorItem constructor produces this when no text was
                // given, so the name becomes a placeholder value.
                var added = false;

                foreach (var translationError in translationErrorItems)
                {
                    if (translationError.ControlName == translationError.DefaultText)
                    {
                        var value = string.Format("  <data name=\"{0}\" xml:space=\"preserve\">\n    <value>{1}</value>\n  </data>", translationError.ControlName, translationError.ControlName);

                        if (!added)
                        {

                            sb.AppendLine("-------------------");
                            added = true;
                        }

                        sb.AppendLine(value);
                    }
                }

                // Clipboard failures are ignored so the message is still shown.
                try
                {
                    global::RemoteDesktopManager.AddOn.AddOnServices.SetClipboardText(sb.ToString());
                }
                catch { }

                Kernel.UIService.ShowMessage(sb.ToString());
            }
        }

        /// <summary>
        /// Writes the translation to control.Text. The exception is a missing translation for a
        /// control that already has text under a root: that is recorded as an error and the current
        /// text is left alone. With no root, or when the control has no text, a null translation is
        /// still assigned.
        /// </summary>
        public void ApplyControlTranslation(ITranslationRoot root, string translation, IControlWrapper control)
        {
            if (!CanTranslateControlText(control))
            {
                return;
            }

            if (translation == null && root != null && !string.IsNullOrEmpty(control.Text))
            {
                root.AddTranslationErrorItem(control.Name, control.Text);
                return;
            }

            control.Text = translation;
        }

        public void ClearResourceManagers()
        {
            resources.Clear();
        }

        /// <summary>
        /// Without a root the bare control name is looked up; with one, lookups are qualified by
        /// the root control's runtime type name.
        /// </summary>
        public string GetControlTranslation(ITranslationRoot root, IControlWrapper control)
        {
            return root == null ? SearchControlTranslation(null, control) : SearchControlTranslation(root.ToControl(), control);
        }

        /// <summary>
        /// A miss returns the code itself, so missing keys show up verbatim rather than as null.
        /// </summary>
        public string GetTranslation(string code, CultureInfo cultureInfo)
        {
            var translation = GetTranslationWithNull(code, cultureInfo);
            return translation ?? code;
        }

        public string GetTranslation(string code)
        {
            return GetTranslation(code, CurrentCulture);
        }

        /// <summary>
        /// Managers are tried in order, and within each the first non-empty hit is returned. The
        /// order is: the full code (skipped for tp, pnl, col and rb codes), the name under each
        /// fallback prefix in this manager, "lbl"+name in UIResources, then the bare name in
        /// StaticResources. For "butSave" that is "butSave", "gbSave", "mnuSave", UIResources
        /// "lblSave", then StaticResources "Save". With no registered managers the loop body never
        /// runs, so the shared resources are not consulted either.
        /// </summary>
        public virtual string GetTranslationWithNull(string code, CultureInfo cultureInfo)
        {
            // "cb" codes are never translated and return null before any lookup.
            if (string.IsNullOrEmpty(code) || IsExcludedControlPrefix(code))
            {
                return null;
            }

            string[] fallbackPrefixes = null;

            foreach (var resourceManager in resources)
            {
                string translation;
                if (!IsAutomaticFallbackControlPrefix(code))
                {
                    // eg.: configurationtab.label.settings
                    translation = resourceManager.GetString(code, cultureInfo);

                    if (!string.IsNullOrEmpty(translation))
                    {
                        return translation;
                    }
                }

                // settings
                var prefix = GetPrefix(code, out var nameWithoutPrefix);
                // Case-sensitive fix-up, e.g. "lblusername" gives the name "UserName"; a
                // "Username" spelling is left as is.
                nameWithoutPrefix = TransformNameCasingForExceptions(nameWithoutPrefix);

                // The prefix comes from code, which does not change inside the loop, so the
                // fallback list is computed once and reused for every manager.
                if (fallbackPrefixes == null)
                {
                    fallbackPrefixes = GetFallbackPrefixes(prefix);
                }

                //lbl
                if (fallbackPrefixes != null)
                {
                    foreach (var fallbackPrefix in fallbackPrefixes)
                    {
                        translation = resourceManager.GetString(fallbackPrefix + nameWithoutPrefix, cultureInfo);

                        if (!string.IsNullOrEmpty(translation))
                        {
                            return translation;
                        }
                    }
                }


                var lblCode = "lbl" + nameWithoutPrefix;

                // Common translations
                //lblSettings
                translation = UIResources.ResourceManager.GetString(lblCode);

                if (!string.IsNullOrEmpty(translation))
                {
                    return translation;
                }

                // Static Interface
                //Settings
                if (!string.IsNullOrEmpty(nameWithoutPrefix))
                {
                    translation = StaticResources.ResourceManager.GetString(nameWithoutPrefix);

                    if (!string.IsNullOrEmpty(translation))
                    {
                        return translation;
                    }
                }
            }

            // After every manager misses, a trailing digit is dropped and the whole search
            // repeats. So "lblHost2" falls back to "lblHost", and "lblItem12" goes through
            // "lblItem1" to "lblItem". Recursion stops once the code is one character long or no
            // longer ends in a digit.
            if (code.Length > 1 && char.IsNumber(code[^1]))
            {
                code = code[..^1];
                return GetTranslationWithNull(code, cultureInfo);
            }

            return null;
        }

        public string GetTranslationWithNull(string code)
        {
            return GetTranslationWithNull(code, CurrentCulture);
        }

        public void RegisterResourceManager(ResourceManager resourceManager)
        {
            RegisterResourceManager(resourceManager, false);
        }

        /// <summary>
        /// Priority managers go to index 0, so the most recently added priority manager is searched
        /// first.
        /// </summary>
        public void RegisterResourceManager(ResourceManager resourceManager, bool overridePriority)
        {
            if (overridePriority)
            {
                resources.Insert(0, resourceManager);
                return;
            }

            resources.Add(resourceManager);
        }

        public virtual void TranslateControl(ITranslationRoot root, IControlWrapper control)
        {
            // Controls implementing ITranslateControl translate themselves with the root and skip
            // the name-based lookup.
            if (control is ITranslateControl translateControl)
            {
                translateControl.Translate(root);
                return;
            }

            if (CanTranslateControl(control))
            {
                var translation = GetControlTranslation(root, control);
                ApplyControlTranslation(root, translation, control);
            }
        }

        /// <summary>
        /// Uses an explicit code instead of the control name. On a miss the control's text is kept
        /// and the code is reported, through a message box when root is null.
        /// </summary>
        public void TranslateControlCustom(ITranslationRoot root, string code, IControlWrapper control)
        {
            var translation = GetTranslationWithNull(code);

            if (string.IsNullOrEmpty(translation))
            {
                AddTranslationErrorItem(root, code, control.Text);
                return;
            }

            control.Text = translation;
        }

        /// <summary>
        /// Unlike the private AddTranslationErrorItem, this silently ignores a null root.
        /// </summary>
        protected static void AddTranslationError(ITranslationRoot root, string controlName, string defaultText)
        {
            root?.AddTranslationErrorItem(controlName, defaultText);
        }

        private ResourceManager forceOverride;

        /// <summary>
        /// Other prefixes to try, in order, after the prefixed code misses; e.g. "mnu" tries "gb"
        /// then "but". "chk", "rb" and unknown prefixes get null, so only the shared resources are
        /// tried for them.
        /// </summary>
        private static string[] GetFallbackPrefixes(string prefix)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return null;
            }

            switch (prefix)
            {
                case "but":
                    return new[] { "gb", "mnu" };
                case "mnu":
                    return new[] { "gb", "but" };
                case "col":
                case "lbl":
                case "pnl":
                case "tp":
                    return new[] { "gb", "but", "mnu" };
                case "gb":
                    return new[] { "but", "mnu" };
                default:
                    return null;
            }
        }

        /// <summary>
        /// For these prefixes the full code is never looked up; only prefix-swapped and shared
        /// lookups are done.
        /// </summary>
        private static bool IsAutomaticFallbackControlPrefix(string code)
        {
            return code.StartsWith("tp", StringComparison.Ordinal) ||
                   code.StartsWith("pnl", StringComparison.Ordinal) ||
                   code.StartsWith("col", StringComparison.Ordinal) ||
                   code.StartsWith("rb", StringComparison.Ordinal);
        }

        /// <summary>
        /// Subclass hook; by default every control that IsExcluded does not reject is allowed.
        /// </summary>
        protected virtual bool CanTranslateControl(IControlWrapper control)
        {
            return !IsExcluded(control);
        }

        protected virtual bool CanTranslateControlText(IControlWrapper control)
        {
            return CanTranslateControl(control);
        }

        /// <summary>
        /// Returning true stops the base-type walk in SearchControlTranslation at that type and
        /// falls back to the unqualified control name. The default never does, so the walk runs to
        /// the top of the hierarchy.
        /// </summary>
        protected virtual bool IsBaseTypeTranslatable(Type type)
        {
            return false;
        }

        private static bool IsExcludedControlPrefix(string code)
        {
            return code.StartsWith("cb", StringComparison.Ordinal);
        }

        /// <summary>
        /// Subclass hook, evaluated last by IsExcluded.
        /// </summary>
        protected virtual bool IsControlLabelToIgnore(IControlWrapper control)
        {
            return false;
        }

        private static void AddTranslationErrorItem(ITranslationRoot root, string name, string text)
        {
            if (root == null)
            {
                Kernel.UIService.ShowMessage($"Unable to translate: {name}/{text}");
                return;
            }

            root.AddTranslationErrorItem(name, text);
        }

        private static bool AreCaseInsensitiveEquals(string value1, string value2)
        {
            return string.Compare(value1, value2, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// A control is skipped if it is null, tagged "[Value]" in any letter case, or unnamed, or
        /// if the subclass hook rejects it.
        /// </summary>
        private bool IsExcluded(IControlWrapper control)
        {
            if (control == null)
            {
                return true;
            }

            if (AreCaseInsensitiveEquals(control.Tag, "[Value]"))
            {
                return true;
            }

            if (string.IsNullOrEmpty(control.Name))
            {
                return true;
            }

            return IsControlLabelToIgnore(control);
        }

        /// <summary>
        /// Tries "TypeName.controlName" for the type and then for each base type in turn, returning
        /// null once BaseType runs out. Each attempt goes through GetTranslationWithNull, so
        /// digit-stripping also applies to the qualified code.
        /// </summary>
        private string SearchControlTranslation(Type type, string controlName)
        {
            if (type == null)
            {
                return null;
            }

            var translation = GetTranslationWithNull(type.Name + "." + controlName);

            if (string.IsNullOrEmpty(translation))
            {
                if (IsBaseTypeTranslatable(type))
                {
                    return GetTranslationWithNull(controlName);
                }

                return SearchControlTranslation(type.BaseType, controlName);
            }

            return translation;
        }

        /// <summary>
        /// Returns string.Empty, not null, for an untranslatable or unnamed control;
        /// ApplyControlTranslation rejects those same controls before using the result.
        /// </summary>
        private string SearchControlTranslation(IControlWrapper parentControl, IControlWrapper control)
        {
            if (!CanTranslateControl(control) || string.IsNullOrEmpty(control.Name))
            {
                return string.Empty;
            }

            if (parentControl == null)
            {
                return GetTranslationWithNull(control.Name);
            }

            return SearchControlTranslation(parentControl.Control.GetType(), control.Name);
        }

        private static string TransformNameCasingForExceptions(string nameNoPrefix)
        {
            if (!string.IsNullOrEmpty(nameNoPrefix) && nameNoPrefix.Contains("username", StringComparison.Ordinal))
            {
                nameNoPrefix = nameNoPrefix.Replace("username", "UserName");
            }

            return nameNoPrefix;
        }

        /// <summary>
        /// Prefix group in which the first entry is the primary prefix and the rest are its
        /// alternates. With {"lbl","but","mnu"}, FallbackCode("butSave") gives "lblSave" and
        /// GetValue("lblSave") gives "Save".
        /// </summary>
        private class TranslationFallbackGroup
        {
            private string Prefix => PrefixGroups.FirstOrDefault();

            private string[] PrefixGroups { get; }

            /// <summary>
            /// Like FallbackCode, but puts AlternatePrefix in place of the matched alternate; codes
            /// without an alternate prefix, including those with the primary one, are returned
            /// unchanged.
            /// </summary>
            public string AlernateFallbackCode(string code)
            {
                if (string.IsNullOrEmpty(code))
                {
                    return code;
                }

                var currentPrefix = PrefixGroups.Skip(1).FirstOrDefault(code.StartsWith);

                return string.IsNullOrEmpty(currentPrefix) ? code : AlternatePrefix + code[currentPrefix.Length..];
            }

            public TranslationFallbackGroup(string[] prefixGroups)
            {
                PrefixGroups = prefixGroups;
            }

            public string AlternatePrefix { get; set; }

            public string FallbackCode(string code)
            {
                if (string.IsNullOrEmpty(code))
                {
                    return code;
                }

                var currentPrefix = PrefixGroups.Skip(1).FirstOrDefault(code.StartsWith);

                return string.IsNullOrEmpty(currentPrefix) ? code : Prefix + code[currentPrefix.Length..];
            }

            public string GetValue(string code)
            {
                if (string.IsNullOrEmpty(code))
                {
                    return code;
                }

                // Unlike the other members this also matches the primary prefix; the first
                // matching entry in array order wins.
                var currentPrefix = PrefixGroups.FirstOrDefault(code.StartsWith);

                return string.IsNullOrEmpty(currentPrefix) ? code : code[currentPrefix.Length..];
            }

            /// <summary>
            /// True only for codes starting with an alternate prefix, not the primary one.
            /// </summary>
            public bool IsFallback(string code)
            {
                return !string.IsNullOrEmpty(code) && PrefixGroups.Skip(1).Any(code.StartsWith);
            }
        }
    }
}
