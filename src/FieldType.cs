namespace ECMCommander.Configuration
{
    /// <summary>
    /// Beschreibt den Datentyp eines Feldes im Indexierungs-Schema.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Der Typ wird automatisch ermittelt.
        /// </summary>
        Auto = 0,

        /// <summary>Freier Text bzw. Identifier.</summary>
        String = 1,

        /// <summary>Datum (mit oder ohne Zeitstempel).</summary>
        Date = 2,

        /// <summary>Ganzzahl oder Dezimalzahl (Beträge, Mengen).</summary>
        Number = 3,
    }
}
