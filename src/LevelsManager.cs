/*
 * Tracks the current level number and loads that level's map as an int array from content named
 * "level" plus the number. Previous and SetCurrentLevel clamp the number at zero. In trial mode
 * TryLoadLevel refuses levels past the sixth and shows an asynchronous purchase prompt whose
 * answer is handled by PromptPurchase.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace Lode_Runner
{
    // Отвечает за загрузку карт
    public class LevelsManager
    {
        private ContentManager Content;
        private int CurrentLevel;

        private bool TrialLimitWasReached { get; set; }

        public int LevelNumber { get { return CurrentLevel; } }

        public LevelsManager(ContentManager content)
        {
            Content = content;
            CurrentLevel = 0;
        }

        public void Next()
        {
            // No upper bound here; a number past the last level makes TryLoadLevel fail to load
            // and return false.
            CurrentLevel++;
        }

        public void Previous()
        {
            CurrentLevel--;
            if (CurrentLevel < 0) CurrentLevel = 0;
        }

        public void SetCurrentLevel(int number)
        {
            if (number < 0) number = 0;
            CurrentLevel = number;
        }

        private void PromptPurchase(IAsyncResult ar)
        {
            // The result is null when the box is closed without choosing a button.
            int? result = Guide.EndShowMessageBox(ar);

            if (result.HasValue)
            {
                // Index of "OK" in the button list built by TryLoadLevel.
                const int OKButton = 0;

                if (result == OKButton)
                    Guide.ShowMarketplace(PlayerIndex.One);
            }
        }

        public bool TryLoadLevel(ref int[] map)
        {
            try
            {
                // Levels 0 to 5 are the six free ones, so any index above 5 is blocked.
                if (Guide.IsTrialMode && CurrentLevel > 5)
                {
                    TrialLimitWasReached = true;
                    var buttons = new List<string>();
                    buttons.Add("OK");
                    buttons.Add("Cancel");

                    Guide.BeginShowMessageBox(
                        "There are 6 levels for free using!",
                        "Click OK to buy full version which consists of 80 levels.",
                        buttons,
                        0,
                        MessageBoxIcon.None,
                        new AsyncCallback(PromptPurchase),
                        null);
                    // Returns at once with map unchanged; the prompt's answer arrives later in
                    // PromptPurchase.
                    return false;
                }
                else
                {
                    TrialLimitWasReached = false;
                    // For example, level 7 loads the asset named "level7"; map is assigned only
                    // after the load succeeds.
                    map = Content.Load<int[]>("level" + CurrentLevel.ToString());
                    return true;
                }
            }
            catch
            {
                // Any failure, such as a missing level asset, leaves map as it was and reports
                // false.
                return false;
            }
        }
    }
}
