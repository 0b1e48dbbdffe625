namespace ECMCommander.Configuration
{
    /// <summary>
    /// Identifiziert den Ziel-Typ eines AI-Endpoint-Eintrags.
    /// </summary>
    public enum AIEndpointType
    {
        /// <summary>
        /// OpenAI (oder ein OpenAI-kompatibler Endpoint).
        /// </summary>
        OpenAI = 0,

        /// <summary>
        /// Ollama – lokaler LLM-Server.
        /// </summary>
        Ollama = 1,

        /// <summary>
        /// Lokale AI-Inferenz.
        /// </summary>
        LocalInference = 2,
    }
}
