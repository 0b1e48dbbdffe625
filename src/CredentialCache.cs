/*
 * List of Credentials, serialized by ConnectionProfileManager as its credential cache.
 */
using System.Xml.Serialization;

namespace ECMCommander.Configuration
{
    public class CredentialCache : System.Collections.Generic.List<Credentials>
    {
    }
}
