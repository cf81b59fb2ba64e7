/*
 * Checks that a pointer mode asking to repaint one pixel gets a margin around it repainted too. A
 * nested subclass makes the base class's protected InvalidatePixelRect callable, with the same
 * point as both corners.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DravoVanSoftware.Common.Visuals.GPS;
using DravoVanSoftware.Common.Visuals.GPS.PointerMode;
using Xunit;

namespace DravoVanSoftware.Tests.Maps
{
    [Collection("Application instance")]
    public class MapControlPointerModeTests
    {
        private class PointerMode : MapControlPointerModeBase
        {
            public PointerMode(MapControl control) : base(control, null, null) { }

            public void InvalidatePoint(Point point)
            {
                InvalidatePixelRect(point, point);
            }
        }

        /// <summary>
        /// A pointer mode that repaints a single point gets the point and its border repainted.
        /// </summary>
        [Fact]
        public void SinglePointRepaintsTheBorderAroundIt()
        {
            using (MapControl map = new MapControl())
            {
                map.Size = new Size(200, 200);
                // Reading Handle creates the window; a Windows Forms control without one raises no
                // Invalidated events.
                IntPtr handle = map.Handle;
                List<Rectangle> invalidated = new List<Rectangle>();
                map.Invalidated += delegate(object sender, InvalidateEventArgs e) { invalidated.Add(e.InvalidRect); };

                new PointerMode(map).InvalidatePoint(new Point(50, 50));

                // The 6 × 6 square spans 47 to 52 on each axis around pixel 50, which is three
                // pixels before it and two after.
                Assert.Contains(invalidated, rect => rect.Contains(new Rectangle(47, 47, 6, 6)));
            }
        }
    }
}
