using System;
using System.Windows.Forms;
using System.Drawing;

namespace ActivationTool.Forms
{
    static class FormUtils
    {
        internal const int DEFAULTMARGIN = 6;

        /// <summary>
        /// Remove UI controls from a form as well as the vertical space they occupy.
        /// </summary>
        /// <param name="controlsToRemove">A collection of controls to be removed.</param>
        internal static void RemoveOption(Control[] controlsToRemove)
        { RemoveOption(controlsToRemove, DEFAULTMARGIN); }

        /// <summary>
        /// Remove UI controls from a form as well as the vertical space they occupy.
        /// </summary>
        /// <param name="controlsToRemove">A collection of controls to be removed.</param>
        /// <param name="margin">The margin between controls.</param>
        internal static void RemoveOption(Control[] controlsToRemove, int margin)
        {
            // An empty array changes nothing. Otherwise every control is taken to share the first
            // control's parent.
            if (controlsToRemove.Length == 0)
                return;

            int minY = Int32.MaxValue;
            int maxY = Int32.MinValue;
            Control parent = controlsToRemove[0].Parent;

            // Determine the amount to remove and the containers to shrink
            foreach (Control ctrl in controlsToRemove)
            {
                if (ctrl.Location.Y < minY)
                    minY = ctrl.Location.Y;
                if (ctrl.Location.Y + ctrl.Size.Height > maxY)
                    maxY = ctrl.Location.Y + ctrl.Size.Height;

                // Controls are hidden and disabled but stay in their parent's Controls collection.
                ctrl.Visible = false;
                ctrl.Enabled = false;
            }
            // Example: controls at Y=10 (height 20) and Y=40 (height 20) give minY 10 and maxY 60,
            // so 60 - 10 + 6 = 56 pixels are removed.
            int amountToRemove = maxY - minY + margin;

            // Remove space occupied by controls
            for (Control ctrl = parent; ctrl != null; ctrl = ctrl.Parent)
            {
                // Each enclosing container shrinks by the same amount, up to the form.
                ShrinkControl(ctrl, amountToRemove, maxY);
                // The shrunk container's new bottom, in its own parent's coordinates, marks where
                // siblings must move up.
                maxY = ctrl.Location.Y + ctrl.Size.Height;
            }
        }

        /// <summary>
        /// Removes vertical space from a container, and shifts contained controls up.
        /// </summary>
        /// <param name="control">The container to be resized.</param>
        /// <param name="amount">The vertical space to be removed.</param>
        /// <param name="yCoord">The y-coord in which to begin resizing.</param>
        internal static void ShrinkControl(Control control, int amount, int yCoord)
        {
            // Move controls as necessary
            foreach (Control ctrl in control.Controls)
            {
                // Only controls starting at or below yCoord move up, so controls above the removed
                // band stay put.
                if (ctrl.Location.Y >= yCoord)
                {
                    ctrl.Location = new Point(ctrl.Location.X, ctrl.Location.Y - amount);
                }
            }

            // Resize control
            control.Size = new Size(control.Size.Width, control.Size.Height - amount);
        }
    }
}
