/*
 * Builds a window around a Drawing control seeded with a line, circle, arc, point and text, plus a
 * tool strip. The buttons swap the control's Tool, step its undo history, or start a background
 * thread that runs a selection prompt and then a point prompt. That thread reports back through
 * CommandString, whose setter passes the prompt update to the UI thread with BeginInvoke.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Bamboo;
using Cherry;

namespace CherryDemo
{
    /// <summary>
    /// A host for the Drawing control: a tool bar to pick each tool, Undo and Redo, and one
    /// command run on a worker thread.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            SHX.OpenFontFile(AppDomain.CurrentDomain.BaseDirectory);
            Drawing dr = new Drawing() { Dock = DockStyle.Fill };
            dr.AddEntity(new DBLine(60, 60, 300, 200));
            dr.AddEntity(new Circle(new Point2D(450, 300), 80));
            dr.AddEntity(new Arc() { Center = new Point2D(200, 350), Radius = 70, StartAngle = 0, EndAngle = Math.PI, Color = new Color3ub(0, 255, 0) });
            dr.AddEntity(new DBPoint(620, 120, 40) { Text = "P1", W = 6, Color = new Color3ub(255, 128, 0) });
            dr.AddEntity(new DBText("Cherry 2D", new Point2D(80, 450), 30, 0) { Color = new Color3ub(0, 200, 255) });

            ToolStrip bar = new ToolStrip() { Dock = DockStyle.Top };
            // Helper that adds a text-only button. Focus goes back to dr after the action, so keys
            // typed next reach the active tool through dr's key handlers.
            Action<string, Action> button = (t, a) => bar.Items.Add(t, null, (s, e) => { a(); dr.Focus(); });
            button("Line", () => dr.Tool = new ToolLine());
            button("Polyline", () => dr.Tool = new ToolLineS());
            button("Dimension", () => dr.Tool = new ToolDimlinear(true));
            button("Select", () => dr.Tool = new ToolBoxSelect());
            button("Move", () => dr.Tool = new MoveTool());
            button("Undo", dr.Undo);
            button("Redo", dr.Redo);
            // IsBackground lets the process exit while this thread is still inside its prompts.
            button("Command", () => new Thread(() =>
            {
                SelectionSets ss = new SelectionSets(dr) { TypeS = new[] { typeof(DBLine) } };
                ss.SelectOnScreen("Select lines, right click to end");
                SelectionPoint sp = new SelectionPoint(dr, null, "Pick a point");
                sp.Selection();
                // sp.isSele tells whether a point was picked; otherwise "none" is shown.
                dr.CommandString = ss.Count + " line(s), point " + (sp.isSele ? sp.pt.ToString() : "none");
            }) { IsBackground = true }.Start());

            Form f = new Form() { Text = "Cherry", Width = 800, Height = 600 };
            f.Controls.Add(dr);
            // The bar is added after the Fill control, so it is docked first and dr fills only the
            // area left below it.
            f.Controls.Add(bar);
            Application.Run(f);
        }
    }
}
