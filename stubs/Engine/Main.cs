// A stand-in for the game's engine, written from the Creator's calls: the engine's start, its
// language and version, and its toggles.
using System;
using System.IO;

namespace Telmetra.StarDynasties.Engine
{
    public enum Language
    {
        EnglishUK,
        German
    }

    public static class Main
    {
        /// <summary>
        /// The stand-in's own file, in the working directory's Config folder.
        /// </summary>
        const string LanguageFilename = "Config/Language.txt";

        static bool IsStarted;

        public static Language Language { get; private set; }

        /// <summary>
        /// The engine's game version, which is this assembly's version.
        /// </summary>
        public static Version Version
        {
            get { return typeof(Main).Assembly.GetName().Version; }
        }

        /// <summary>
        /// Loads the language that SetLanguageOnNextStart saved, EnglishUK when none was saved.
        /// Later calls do nothing.
        /// </summary>
        public static void Start()
        {
            if (IsStarted)
                return;
            IsStarted = true;
            Language = File.Exists(LanguageFilename)
                ? (Language)Enum.Parse(typeof(Language), File.ReadAllText(LanguageFilename).Trim())
                : Language.EnglishUK;
        }

        public static void SetLanguageOnNextStart(Language language)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LanguageFilename));
            File.WriteAllText(LanguageFilename, language.ToString());
        }
    }

    public static class EngineToggles
    {
        /// <summary>
        /// There is no Steam client behind the stand-in.
        /// </summary>
        public static bool UseSteam = false;
    }

    public enum Difficulty
    {
        Normal
    }
}
