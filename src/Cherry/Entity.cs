/*
 * Base class for the drawable objects of a Drawing, holding layer, colour, visibility, selection
 * state and the display-list ID that Draw replays. The Visible, Layer and Color setters report a
 * change through Record_SetValue before assigning it, and Created forwards edits to
 * Document.CreatedE; both do nothing until Document is set. Virtual hooks for picking, snapping,
 * grips, copying and output return no result by default, so a subclass only answers the queries it
 * overrides. WriteFile, ReadFile and GetBytes handle the shared colour and layer that subclasses
 * place before their own data.
 */
using System;
using Autumn;
using OpenGLV;
using Bamboo;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Cherry
{
    public class Entity
    {
        /// <summary>
        /// Owning drawing. It is null while the entity is detached, which turns notification and
        /// recording into no-ops.
        /// </summary>
        public Drawing Document;
        string layer = "";
        Color3ub color;
        /// <summary>
        /// OpenGL display list that Draw replays with glCallList.
        /// </summary>
        public uint DrawID;
        public bool isSelected = false;
        bool visible;
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible != value)
                {
                    Record_SetValue("Visible");
                    visible = value;
                    if (Document != null)
                        Created();
                }
            }
        }
        public string Layer
        {
            get { return layer; }
            set
            {
                if (layer != value)
                {
                    Record_SetValue("Layer");
                    // Layer changes are recorded but do not call Created.
                    layer = value;
                }
            }
        }
        public Color3ub Color
        {
            get { return color; }
            set
            {
                // Only the R, G and B components are compared, so assigning an equal colour
                // records nothing.
                if (color.R != value.R || color.G != value.G || color.B != value.B)
                {
                    Record_SetValue("Color");
                    color = value;
                }
            }
        }
        public virtual void Draw()
        {
            if (Visible == true)
                return;
            // The colour is set before the list is called, so the list draws in the entity's
            // current colour unless it sets its own.
            VGL.glColor3ub(Color.R, Color.G, Color.B);
            // Selected entities are drawn with line stipple and with polygon stipple from
            // ZAN.SelectionStipple. Both are disabled again after the list so other entities draw
            // normally.
            if (isSelected == true)
            {
                VGL.glLineStipple(3, 0xAAAA);
                VGL.glEnable(VGL.GL_LINE_STIPPLE);
                VGL.glEnable(VGL.GL_POLYGON_STIPPLE);
                VGL.glPolygonStipple(ZAN.SelectionStipple);
            }
            VGL.glCallList(DrawID);
            if (isSelected == true)
            {
                VGL.glDisable(VGL.GL_LINE_STIPPLE);
                VGL.glDisable(VGL.GL_POLYGON_STIPPLE);
            }
            // Runs after the stipple state is restored; subclasses can override it to draw extra
            // content.
            EndDraw();
        }
        public virtual void EndDraw()
        { }
        public virtual void DrawShow(bool sel = false)
        { }
        public virtual void Created()
        {
            if (Document != null)
                Document.CreatedE(this);
        }
        public void FenGe()
        {
            if (Document == null)
                return;
            Document.FenGe(this);
        }
        public void DelFenGe()
        {
            if (Document == null)
                return;
            Document.DelFenGe(this);
        }
        public virtual void Move(double x, double y, double z)
        { }
        public virtual string Data()
        {
            // Attribute text that subclasses append in ToString; the layer passes through ZAN.Xtxt
            // first.
            string str = "Color='{0}' Layer='{1}'";
            return string.Format(str,Color.ToString(),
                ZAN.Xtxt(Layer));
        }
        /// <summary>
        /// Field order here must match ReadFile: colour first, then layer.
        /// </summary>
        public virtual void WriteFile(EFile f)
        {
            ZAN.WriteColor3ub(f, Color);
            f.WriteString(Layer);
        }
        public virtual void ReadFile(EFile f)
        {
            // Goes through the setters, so an attached entity records these values as changes.
            Color = ZAN.ReadColor3ub(f);
            Layer = f.ReadString();
        }
        public virtual Box2D DBox()
        {
            return new Box2D(0, 0, 0, 0);
        }
        public virtual bool Select(Box2D e)
        {
            return false;
        }
        public virtual bool LBoxSelect(Box2D e)
        {
            return false;
        }
        public virtual bool isPick(Box2D e)
        {
            return false;
        }
        public virtual bool GridPick(Box2D e)
        {
            // Default picking counts any overlap between the bounding box and the pick box; with
            // the base DBox that box sits at the origin.
            return DBox().Intersection(e);
        }
        public virtual CatchPt FindEndCatch(Box2D e, Point2D p)
        {
            return null;
        }
        public virtual CatchPt FindNearestCatch(Box2D e, Point2D p)
        {
            return null;
        }
        public virtual void FindInterCatch(Box2D e, List<Line2D> es)
        {
            
        }
        public virtual TextBox GetTextBox()
        {
            return null;
        }
        public virtual byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();
            // Layout is a 4-byte length of the UTF-8 layer text, the text itself when non-empty,
            // then the colour bytes. An empty layer writes just a zero length.
            byte[] stbs = System.Text.Encoding.UTF8.GetBytes(Layer);
            bytes.AddRange(BitConverter.GetBytes(stbs.Length));
            if (stbs.Length > 0)
                bytes.AddRange(stbs);
            bytes.AddRange(Color.Bytes);
            return bytes.ToArray();
        }
        public virtual void GetPinch(List<Pinch> Pinchs)
        { }
        protected TextBox ThisTextBox(double x, double y, double H, string txt)
        {
            // Requires Document. The height is divided by the zoom factor and the font size is
            // that result divided by 1.5, truncated: H = 30 at zoom 2 gives height 15 and font
            // size 10. A font size under 1 returns null instead of a text box.
            H /= Document.ZoomNum;
            int FH = (int)(H / 1.5);
            if (FH < 1)
                return null;
            return new TextBox()
            {
                BorderStyle = BorderStyle.FixedSingle,
                Font = new Font("宋体", FH),
                Multiline = true,
                Text = txt,
                Height = (int)H,
                Tag = 1,
                Location = Document.ModelToFormPoint(new Point2D(x, y, 0)),
            };
        }
        protected TextBox ThisTextBox(Box2D box, double H, string txt,bool Multiline=false)
        {
            // Leaves sizing and placement of the text box to the document.
            return Document.CreateTextBox(box, H, txt, Multiline);
        }
        public virtual bool Intersect(Entity e)
        {
            return false;
        }
        public virtual bool Intersect(Line2D L)
        {
            return false;
        }
        public virtual bool isInside(Point2D Pt)
        {
            return false;
        }
        public virtual Entity Copy()
        {
            // The base returns null, so callers must cope with entity types that have no copy.
            return null;
        }
        public virtual string LispText(double x, double y, string layer)
        {
            return "";
        }
        /// <summary>
        /// The Record_* helpers forward to the document only while the entity is attached.
        /// </summary>
        protected void Record_SetValue(string n)
        {
            if (Document != null)
                Document.Record_SetValue(this, n);
        }
        protected void Record_Begin()
        {
            if (Document != null)
                Document.Record_Begin();
        }
        protected void Record_End()
        {
            if (Document != null)
                Document.Record_End();
        }
    }
}
