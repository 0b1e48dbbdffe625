namespace ECMCommander.Configuration
{
    /// <summary>
    /// Steuert die lokale Heuristik.
    /// </summary>
    public enum HeuristicMode
    {
        /// <summary>Heuristik komplett aus.</summary>
        Off = 0,

        /// <summary>
        /// Heuristik nur auf Basis des Descriptors.
        /// </summary>
        DescriptorOnly = 1,

        /// <summary>
        /// Vollstaendige Heuristik.
        /// </summary>
        Full = 2,

        /// <summary>
        /// Die Entwicklerrechner-Erkennung entscheidet zwischen Full und Off.
        /// </summary>
        Auto = 3,
    }
}
