// Stand-in for Microsoft.Xna.Framework.GamerServices (the phone's marketplace, a billing service
// that no package serves). Only the members the game calls. The game is never bought here:
// IsTrialMode answers true, and only a test's own call may switch it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None
    }

    public static class Guide
    {
        public static bool IsTrialMode { get; internal set; } = true;

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: there is no store here, nothing is bought.");
        }

        // Shows the message on the console and closes it at once with no button chosen,
        // as a box closed with the phone's Back key.
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton,
                                                       MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine(title + " " + text);
            Task<int?> result = Task.FromResult<int?>(null);
            if (callback != null) callback(result);
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }
    }
}
