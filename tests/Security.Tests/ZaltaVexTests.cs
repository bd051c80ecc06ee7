/*
 * Checks how the two BufferedPictureBox types paint their background images and that the v4 images
 * all exist. The background encodes each pixel's own position as its red and green values, so a
 * painted pixel's colour shows which background point it came from.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Security.Tests
{
    public class ZaltaVexTests
    {
        /// <summary>
        /// The box sits at (30,40) inside a panel at (10,20), so it is at (40,60) on the form. With
        /// the offset on, painted pixel (0,0) shows background (40,60) and pixel (5,7) shows
        /// (45,67); with it off they show (0,0) and (5,7).
        /// </summary>
        [Theory]
        [InlineData(typeof(ZaltaVex.Licensing.v4.BufferedPictureBox), true, 40, 60)]
        [InlineData(typeof(ZaltaVex.Licensing.v4.BufferedPictureBox), false, 0, 0)]
        [InlineData(typeof(ZaltaVex.Licensing.v5.BufferedPictureBox), true, 40, 60)]
        [InlineData(typeof(ZaltaVex.Licensing.v5.BufferedPictureBox), false, 0, 0)]
        public void A_BufferedPictureBox_paints_its_background_from_its_offset_to_the_form(Type boxType, bool offset, int x, int y)
        {
            // Each pixel of the background holds its own position.
            Bitmap background = new Bitmap(100, 100);
            for (int i = 0; i < 100; i++)
                for (int j = 0; j < 100; j++)
                    background.SetPixel(i, j, Color.FromArgb(i, j, 0));
            using (Form form = new Form())
            {
                Panel panel = new Panel();
                panel.Location = new Point(10, 20);
                PictureBox box = (PictureBox)Activator.CreateInstance(boxType);
                box.Location = new Point(30, 40);
                box.Size = new Size(20, 20);
                box.BackgroundImage = background;
                ((dynamic)box).OffsetBackgroundImage = offset;
                panel.Controls.Add(box);
                form.Controls.Add(panel);

                Bitmap painted = new Bitmap(20, 20);
                // DrawToBitmap renders the box itself, so the check covers the box's own painting
                // of its background.
                box.DrawToBitmap(painted, new Rectangle(0, 0, 20, 20));

                Assert.Equal(Color.FromArgb(x, y, 0).ToArgb(), painted.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.FromArgb(x + 5, y + 7, 0).ToArgb(), painted.GetPixel(5, 7).ToArgb());
            }
        }

        [Fact]
        public void Each_v4_image_is_a_blank_placeholder()
        {
            PropertyInfo[] images = typeof(ZaltaVex.Licensing.v4.Images).GetProperties(BindingFlags.Public | BindingFlags.Static);
            // NotEmpty makes sure the All check below cannot pass on an empty list.
            Assert.NotEmpty(images);
            Assert.All(images, image => Assert.NotNull(image.GetValue(null)));
        }
    }
}
