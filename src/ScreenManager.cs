/*
 * Switches between named screens. SetScreens supplies the lookup table and must run before any
 * switch. SendData stores arguments that the next switch passes to that screen's Active method.
 * Each switch then clears them, and only one earlier screen is remembered.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

namespace Lode_Runner
{
    public class ScreenManager
    {
        IScreen currentScreen;
        IScreen previousScreen;
        object[] data;
        Dictionary<string, IScreen> Screens;
        bool exitGame;

        public void SendData(params object[] data)
        {
            this.data = data;
        }

        public void SetScreens(Dictionary<string, IScreen> screens)
        {
            this.Screens = screens;
        }

        public IScreen CurrentScreen
        {
            get { return this.currentScreen; }
        }

        public void SetCurrentScreen(string screenName)
        {
            if (this.currentScreen != null)
            {
                this.previousScreen = this.currentScreen;
            }
            else
            {
                // On the first switch there is no current screen, so the previous screen is the
                // new screen itself.
                this.previousScreen = this.Screens[screenName];
            }
            this.currentScreen = this.Screens[screenName];
            this.currentScreen.Active(this.data);
            // Cleared so the data reaches one screen only; a switch with no SendData before it
            // passes null.
            this.data = null;
        }

        public void SetPreviousScreen()
        {
            // previousScreen is left unchanged, so repeated calls reactivate the same screen.
            this.currentScreen = this.previousScreen;
            this.currentScreen.Active(this.data);
            this.data = null;
        }

        public bool ExitGame
        {
            get { return this.exitGame; }
            set { this.exitGame = value; }
        }

    }
}
