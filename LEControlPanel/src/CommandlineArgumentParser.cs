using System;

namespace LEControlPanel
{
    /// <summary>
    /// Reads the program's command line. The switch "--advertiser" shows the advertiser and shared
    /// address options.
    /// </summary>
    public class CommandlineArgumentParser
    {
        public bool ShowAdvertiserControls { get; private set; }

        public CommandlineArgumentParser(string[] args)
        {
            ShowAdvertiserControls = Array.IndexOf(args, "--advertiser") >= 0;
        }
    }
}
