/*
 * Kinds of saved query; values start at 1, leaving 0 unnamed.
 */
using System.Xml.Serialization;

namespace ECMCommander.Configuration
{
    public enum SearchQueryType
    {
        Standard = 1,
        WorkflowOverDue,
        WorkflowList
    }
}
