/*
 * Holds the string constants for the command-line switches the program recognizes, including the
 * switch Windows passes when it starts a COM local server.
 */
namespace Thunderbolt
{
    public class AppDefinitions
    {
        public class CommandLineArgs
        {
            public const string CONDITIONALLY_STARTED = "CONDITIONALLY_STARTED";
            public const string RUN_YOURSELF = "RUN_YOURSELF";
            public const string SILENT = "SILENT";
            public const string COM = "-Embedding";
        }
    }
}
