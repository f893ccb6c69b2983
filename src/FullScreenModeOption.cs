/*
 * Sets the screen's fullscreen mode directly when applied, in place of the base apply, and limits
 * which modes are offered on each player platform.
 */
using UnityEngine;

namespace Prinetix.Swaperoo 
{
    public class FullScreenModeOption : Option
    {
        private readonly FullScreenMode displayMode;
        
        public FullScreenModeOption(string optionID, FullScreenMode displayMode) : base(optionID)
        {
            this.displayMode = displayMode;
        }

        public override void Apply()
        {
            Screen.fullScreenMode = displayMode;
        }
        
        public override bool AvailableOnPlatform()
        {
            // Exclusive fullscreen is offered only in the Windows player, and maximized window
            // only in the macOS player.
            if (displayMode == FullScreenMode.ExclusiveFullScreen)
            {
                return Application.platform == RuntimePlatform.WindowsPlayer;
            }
            
            if (displayMode == FullScreenMode.MaximizedWindow)
            {
                return Application.platform == RuntimePlatform.OSXPlayer;
            }
            
            // Any other mode falls back to the base check, which allows every platform.
            return base.AvailableOnPlatform();
            
        }
    }
}
