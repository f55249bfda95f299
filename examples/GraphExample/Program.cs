// The graph example: a Form hosting GraphCtrl with a few solids, points, a line and a label; its context menu opens
// the settings dialog. Given a PNG path, it saves the painted control there and exits.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PriviNia;

namespace GraphExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Manual start at Point.Empty opens the window at the screen's top-left corner rather
            // than where Windows would place it.
            Form form = new Form { Text = "Graph example", ClientSize = new Size(800, 600), StartPosition = FormStartPosition.Manual, Location = Point.Empty };
            GraphCtrl graph = new GraphCtrl { Dock = DockStyle.Fill, NavigationEnabled = true };
            form.Controls.Add(graph);
            graph.ContextMenuStrip = new ContextMenuStrip();
            // Each click creates a new SettingsDialog for this graph and shows it modally, owned
            // by the form.
            graph.ContextMenuStrip.Items.Add("Settings...", null, (sender, e) => new SettingsDialog(graph).ShowDialog(form));

            // The spheres go in as a feature set, while the cone, cylinder and pyramid are added
            // as single features; Distance picks from both lists.
            SphereFeatureSet spheres = new SphereFeatureSet(null, 1f);
            spheres.Items.Add(new SphereFeature(0, 0, 1, 1, 8, 16, Color.Red, null, 1f));
            spheres.Items.Add(new SphereFeature(6, 6, 1, 1, 8, 16, Color.RoyalBlue, null, 1f));
            graph.AllFeatureSets.Items.Add(spheres);
            graph.AllFeatures.Items.Add(new ConeFeature(6, 0, 0, 1, 3, Color.Orange, true, null, 1f));
            graph.AllFeatures.Items.Add(new CylinderFeature(0, 6, 0, 1, 2, Color.SeaGreen, true, null, 1f));
            graph.AllFeatures.Items.Add(new PyramidFeature(3, 3, 0, 2, 2, 2, Color.Gold, null, 1f));
            PointFeatureSet points = new PointFeatureSet();
            // The bound is inclusive, so this adds seven points, at i = 0 to 6.
            for (int i = 0; i <= 6; i++)
            {
                points.Items.Add(new PointFeature(i, 3, 3, Color.Black, 5f));
            }
            graph.AllFeatureSets.Items.Add(points);
            graph.AllFeatures.Items.Add(new LineFeature(0, 0, 1, 6, 6, 1, Color.DarkViolet, 3f, true, LineStyleEnum.Dash, 1f));
            graph.AllFeatures.Items.Add(new Text2dFeature(6, 6, 2.5, Color.Black, "sphere (6, 6, 1)", new Font("Arial", 10f)));

            // With a path argument the form saves a picture of the graph and closes as soon as it
            // is first shown, instead of staying open.
            if (args.Length > 0)
            {
                form.Shown += (sender, e) =>
                {
                    // Refresh paints at once, and DoEvents then runs the messages still queued, so
                    // the screen holds the drawn graph before it is copied.
                    graph.Refresh();
                    Application.DoEvents();
                    using (Bitmap picture = new Bitmap(graph.ClientSize.Width, graph.ClientSize.Height))
                    {
                        using (Graphics g = Graphics.FromImage(picture))
                        {
                            // CopyFromScreen takes pixels from the screen, not from the control,
                            // so any window covering the graph at that moment appears in the PNG.
                            g.CopyFromScreen(graph.PointToScreen(Point.Empty), Point.Empty, graph.ClientSize);
                        }
                        picture.Save(args[0], ImageFormat.Png);
                    }
                    // Closing the form ends Application.Run, so Main returns right after the file
                    // is saved.
                    form.Close();
                };
            }
            Application.Run(form);
        }
    }
}
