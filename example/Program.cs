/*
 * Loads the client configuration and the connection profiles from their default location and
 * prints the configuration folder, each profile's name, type and server URL, the number of valid
 * AI endpoints and the heuristic mode actually in effect. Given a repository folder and a user id,
 * it then opens that folder for that user and lists the queries of the user's own query package.
 */
using System;
using ECMCommander.Configuration;
using Sysworx.Runtime.Wrappers.ELOIndexServerBS;

namespace ECMCommander.Example
{
    /// <summary>
    /// Prints the client's configuration as the library resolves it. Given a repository folder and
    /// a user id, it also prints the saved queries of that user's query package there.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Only zero or two arguments are accepted; anything else prints the usage and ends
            // with exit code 2 before any file is read.
            if (args.Length != 0 && args.Length != 2)
            {
                Console.Error.WriteLine("usage: ECMCommander.Example [<repository folder> <user id>]");
                return 2;
            }

            ECMCommanderConfig config = ECMCommanderConfig.Load();
            ConnectionProfileManager manager = ConnectionProfileManager.FromFile();

            Console.WriteLine("Configuration folder: " + ConnectionProfileManager.ConfigPath);
            foreach (ConnectionProfile profile in manager.Profiles)
            {
                Console.WriteLine("Profile: " + profile.ProfileName + " (" + profile.Type + ") " + profile.IndexServerURL);
            }
            Console.WriteLine("Valid AI endpoints: " + config.ValidAIEndPointsCount());
            // An explicit mode is printed unchanged, while Auto is resolved for the current
            // machine.
            Console.WriteLine("Heuristic mode: " + DevComputerChecker.EffectiveHeuristicMode(config.HeuristicMode));

            if (args.Length == 2)
            {
                // A user id that is not a number makes int.Parse throw here, before the repository
                // is opened.
                ELOIXWrapper wrapper = new ELOIXWrapper(args[0], int.Parse(args[1]));
                // Passing the wrapper's active user loads the package of the user given on the
                // command line.
                ELOQueryPackage package = ELOQueryPackage.LoadFromRepository(wrapper, wrapper.ActiveUserId);
                foreach (ELOSearchQuery query in package.SearchQueries)
                {
                    Console.WriteLine("Query: " + query.Name);
                }
            }
            return 0;
        }
    }
}
