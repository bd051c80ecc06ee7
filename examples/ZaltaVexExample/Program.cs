// The ZaltaVex library's example: a form with a background image and, inside a panel, a
// BufferedPictureBox with OffsetBackgroundImage set, which shows the part of that image under it.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ZaltaVex.Licensing.v5;

namespace ZaltaVexExample
{
    public static class Program
    {
        public static void Main()
        {
            Bitmap background = new Bitmap(400, 300);
            using (Graphics g = Graphics.FromImage(background))
            using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, 400, 300), Color.Navy, Color.Gold, 45f))
            {
                g.FillRectangle(brush, 0, 0, 400, 300);
            }

            Form form = new Form();
            form.Text = "BufferedPictureBox";
            form.ClientSize = background.Size;
            form.BackgroundImage = background;
            form.BackgroundImageLayout = ImageLayout.None;

            Panel panel = new Panel();
            panel.Location = new Point(50, 40);
            panel.Size = new Size(300, 220);
            panel.BorderStyle = BorderStyle.FixedSingle;

            BufferedPictureBox box = new BufferedPictureBox();
            box.Location = new Point(60, 50);
            box.Size = new Size(180, 120);
            box.BackgroundImage = background;
            box.OffsetBackgroundImage = true;

            panel.Controls.Add(box);
            form.Controls.Add(panel);
            Application.Run(form);
        }
    }
}
