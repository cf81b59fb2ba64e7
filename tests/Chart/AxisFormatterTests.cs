/*
 * Tests of the axis number formatters: how a pixel spacing and a scale become a rounded tick step,
 * and how values become tick, value, difference and category labels. Default and General pick a
 * step and the decimals to show. SecondsToTime steps in whole clock units and prints clock times.
 * Category maps values to names and shortens them to the pixel width.
 */
using System.Collections;
using System.Drawing;
using DravoVanSoftware.Common.Visuals.Chart.Formatter;
using Xunit;

namespace DravoVanSoftware.Tests.Chart
{
    public class AxisFormatterTests
    {
        [Fact]
        public void NumbersTakeTheDecimalsOfTheirStep()
        {
            int tickPrecision = 0, valuePrecision = 0;
            // The second argument is pixels per unit, so 40 pixels need 40/12 ≈ 3.3 units, which
            // rounds up to the step 5 with no decimals. At 300 pixels per unit, 40/300 ≈ 0.133
            // rounds up to 0.2: ticks get one decimal and values get two.
            Assert.Equal(5, Default.TickValueSpacing(40, 12, ref tickPrecision, ref valuePrecision), 9);
            Assert.Equal(0, tickPrecision);
            Assert.Equal(0.2, Default.TickValueSpacing(40, 300, ref tickPrecision, ref valuePrecision), 9);
            Assert.Equal(1, tickPrecision);
            Assert.Equal(2, valuePrecision);
            Assert.Equal(1000, Default.NiceStep(600), 9);

            // General(2) keeps the value decimals it is given, while its tick decimals follow the
            // step, which is 0.2 here.
            General general = new General(2);
            Assert.Equal(0.2, general.TickValueSpacing(40, 300), 9);
            Assert.Equal(0.4.ToString("N1"), general.TickLabel(0.4, null));
            Assert.Equal(0.4.ToString("N2"), general.ValueLabel(0.4, null));

            Percent percent = new Percent();
            // The spacing call runs before TickLabel because it sets the decimals. 40/2 = 20 is a
            // whole step, so 60 prints with none.
            percent.TickValueSpacing(40, 2);
            Assert.Equal(60.ToString("N0") + "%", percent.TickLabel(60, null));
        }

        [Fact]
        public void SecondsShowAsClockTimesOnWholeTimeSteps()
        {
            SecondsToTime formatter = new SecondsToTime();
            Assert.Equal("1:15", formatter.TickLabel(75, null));
            Assert.Equal("1:02:05", formatter.ValueLabel(3725, null));
            Assert.Equal("-1:30", formatter.DiffLabel(-90, null));
            // 40 pixels at half a pixel per second need 80 s: the next whole step is 2 minutes.
            Assert.Equal(120, formatter.TickValueSpacing(40, 0.5));
            // 40 pixels at 40/(36·3600) pixels per second span 36 hours, so the next whole time
            // step is two days.
            Assert.Equal(2 * 24 * 3600, formatter.TickValueSpacing(40, 40.0 / (36 * 3600)));
        }

        [Fact]
        public void CategoriesAreNamedByIndexAndShortenedToTheirWidth()
        {
            Category formatter = new Category(new ArrayList { "Easy", "Threshold intervals" }, new ArrayList { 1, 2 });
            Assert.Equal(1, formatter.TickValueSpacing(40, 30));
            // 1.7 picks the second name. 2 and -0.5 fall outside the two names and give empty
            // text.
            Assert.Equal("Threshold intervals", formatter.ValueLabel(1.7, null));
            Assert.Equal("", formatter.ValueLabel(2, null));
            Assert.Equal("", formatter.ValueLabel(-0.5, null));
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // With a Graphics to measure against, the label is cut down and ends in "..", so
                // that it fits the 30 pixels of one category.
                string tick = formatter.TickLabel(1, graphics);
                Assert.EndsWith("..", tick);
                Assert.StartsWith(tick.Substring(0, tick.Length - 2), "Threshold intervals");
                Assert.True(graphics.MeasureString(tick, SystemFonts.DefaultFont).Width <= 30);
            }
        }
    }
}
