/*
 * A button with white wrapped text and an unlock image. Its background is always a fixed green
 * painted through ControlBorder, with a state overlay added on top, and its border style depends
 * on whether it is selected, hovered or idle.
 */
using System.Drawing;

using DravoVanSoftware.Common.Data.Fitness;
using DravoVanSoftware.Common.Visuals;
using DravoVanSoftware.Common.Visuals.Fitness;
using DravoVanSoftware.SportTracks.Properties;

namespace DravoVanSoftware.SportTracks.UI.Controls
{
   /// <summary>
   /// Like a normal Button, but with a new color scheme.
   /// </summary>
   internal class SideBarBuyNowButton : Button
   {
      public SideBarBuyNowButton()
      {
         this.LeftImage = Resources.Image_32_WhiteUnlock;
         this.ForeColor = Color.White;
         this.WrapText = true;
      }

      /// <summary>
      /// The green base is painted first. Then at most one overlay is drawn, and only when
      /// hovering, focused or selected: pushed wins, then selected but not hovered, then hover,
      /// then focus.
      /// </summary>
      protected override void DrawBackground(Graphics graphics, Rectangle drawRect)
      {
         ControlBorder.DrawBorder(graphics, drawRect, ControlBorder.Style.oTR, BorderColor, Color.FromArgb(81, 195, 81));
         if (IsHovering || this.Focused || this.Selected)
         {
            if (DrawPushed)
            {
               OnDrawBackgroundPushed(graphics, drawRect);
            }
            else if (this.Selected && !this.IsHovering)
            {
               OnDrawBackgroundSelected(graphics, drawRect);
            }
            else
            {
               if (IsHovering)
               {
                  OnDrawBackgroundHover(graphics, drawRect);
               }
               else
               {
                  OnDrawBackgroundFocused(graphics, drawRect);
               }
            }
         }
      }
   
      /// <summary>
      /// The selected and idle states draw a Raised border on a rectangle one pixel smaller in each
      /// dimension. The idle border uses BorderColor at alpha 50, so it stays faint. Hover uses the
      /// oTR style on the full rectangle.
      /// </summary>
      protected override void DrawBorder(Graphics graphics, Rectangle drawRect)
      {
         if (this.Selected)
         {
            Rectangle r = new Rectangle(drawRect.Location, new Size(drawRect.Width-1, drawRect.Height-1));
            ControlBorder.DrawBorder(graphics, r, ControlBorder.Style.Raised, BorderColor, Color.Transparent);
         }
         else if (IsHovering)
         {
             ControlBorder.DrawBorder(graphics, drawRect, ControlBorder.Style.oTR, BorderColor, Color.Transparent);
         }
         else
         {
            Rectangle r = new Rectangle(drawRect.Location, new Size(drawRect.Width-1, drawRect.Height-1));
            ControlBorder.DrawBorder(graphics, r, ControlBorder.Style.Raised, Color.FromArgb(50, BorderColor), Color.Transparent);
         }
      }
   }
}
