using System;

namespace ECMCommander.Configuration
{
    /// <summary>
    /// Detects developer workstations by MachineName prefix.
    /// </summary>
    public static class DevComputerChecker
    {
        private static readonly string[] DevPrefixes = { "JALDETIA", "ALREVEL" };

        public static bool IsDevComputer()
        {
            // A null machine name becomes empty, which matches no prefix.
            string machine = Environment.MachineName ?? string.Empty;
            foreach (string p in DevPrefixes)
            {
                // Matching ignores case and needs only the prefix, so any longer machine name that
                // starts with one of these values counts.
                if (machine.StartsWith(p, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Effective heuristic mode. An explicit configured mode always wins.
        /// Only when the configured mode is <see cref="HeuristicMode.Auto"/>
        /// does developer machine detection decide between Full and Off.
        /// </summary>
        public static HeuristicMode EffectiveHeuristicMode(HeuristicMode configured)
        {
            if (configured != HeuristicMode.Auto)
                return configured;
            return IsDevComputer() ? HeuristicMode.Full : HeuristicMode.Off;
        }
    }
}
