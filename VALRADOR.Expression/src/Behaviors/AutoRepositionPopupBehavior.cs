/*
 * Keeps an open Popup aligned with its placement target when the target's window is moved. Once
 * the popup loads, it subscribes to LocationChanged on the window that holds its PlacementTarget,
 * and it unsubscribes on unload or detach. Each move while the popup is open shifts
 * HorizontalOffset by a hundredth, which makes WPF recompute where the popup sits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// Auto reposition the popup when the placementtarget location changes
    /// </summary>
    public class AutoRepositionPopupBehavior : BehaviorBase<Popup>
    {
        #region fields
        Window placementTargetWindow;
        private bool nudged;
        #endregion

        #region private methods

        protected override void Initialize()
        {
            // Without a PlacementTarget at load time no window is watched, so the popup is never
            // nudged.
            if (AssociatedObject.PlacementTarget != null)
            {
                placementTargetWindow = Window.GetWindow(AssociatedObject.PlacementTarget);
                placementTargetWindow.LocationChanged += WindowLocationChanged;
            }
        }

        protected override void Uninitialize()
        {
            if (placementTargetWindow != null)
            {
                placementTargetWindow.LocationChanged -= WindowLocationChanged;
            }
        }

        #endregion

        #region events

        void WindowLocationChanged(object sender, EventArgs e)
        {
            if (AssociatedObject.IsOpen)
            {
                ResetPopUp();
            }
        }
        #endregion

        public void ResetPopUp()
        {
            // The sign alternates, so the offset returns to its start every second call (0 → 0.01
            // → 0) and no drift builds up.
            AssociatedObject.HorizontalOffset += nudged ? -.01 : .01;
            nudged = !nudged;
        }
    }
}
