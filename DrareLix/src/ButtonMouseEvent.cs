/*
 * Restyles a WinForms Button as the pointer enters and leaves it. Both static handlers take the
 * standard event signature, cast the sender, and do nothing when the sender is not a Button. The
 * colours are shared static fields, so every button wired to these handlers gets the same scheme.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareLix
{
    public class ButtonMouseEvent
    {
        private static Color buttonBorderNormal = Color.FromArgb(128, 128, 128);
        private static Color buttonBorderFocused = Color.FromArgb(6, 150, 215);
        private static Color buttonFillFocused = Color.FromArgb(235, 247, 252);
        private static Color buttonFillNormal = Color.FromArgb(255, 255, 255);
        private static Color buttonFillPressed = Color.FromArgb(187, 187, 187);

        public static void OnMouseOver(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // BorderColor on FlatAppearance only shows when the button's FlatStyle is Flat.
                btn.FlatAppearance.BorderColor = buttonBorderFocused;

                btn.BackColor = buttonFillFocused;
            }
        }

        public static void OnMouseLeave(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                btn.FlatAppearance.BorderColor = buttonBorderNormal;

                // A button that still holds focus gets the grey pressed fill instead of white, so
                // it stays marked after the pointer leaves.
                if (!btn.Focused)
                {
                    btn.BackColor = buttonFillNormal;
                }
                else
                {
                    btn.BackColor = buttonFillPressed;
                }
            }
        }
    }
}
