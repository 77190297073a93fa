// Plain stand-in for the PerpetuumSoft Instrumentation gauge library, with only the members the
// program calls (plus the few that MapForm's designer part uses to build the instrument in code).
// An Instrument holds named elements (groups, labels, button outlines) laid out in unzoomed face
// coordinates; IndicatorWidget paints them times ZoomScale and hit-tests them for the mouse.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using PerpetuumSoft.Framework.Drawing;
using PerpetuumSoft.Instrumentation.Model;

namespace PerpetuumSoft.Framework.Drawing
{
    // None means "not set", which the stand-in draws like False.
    public enum FontStyleMode
    {
        None,
        True,
        False
    }

    public class FontDescriptor
    {
        private FontStyleMode underline = FontStyleMode.None;
        private FontStyleMode bold = FontStyleMode.None;
        internal Element Owner;

        public FontDescriptor() { }

        public FontDescriptor(string name, float size)
        {
            Name = name;
            Size = size;
        }

        public string Name { get; set; } = "Arial";

        // Size in points at zoom 1.
        public float Size { get; set; } = 10f;

        public FontStyleMode Bold
        {
            get { return bold; }
            set { bold = value; Owner?.NotifyChanged(); }
        }

        public FontStyleMode Underline
        {
            get { return underline; }
            set { underline = value; Owner?.NotifyChanged(); }
        }

        internal Font CreateFont(double zoom)
        {
            FontStyle style = FontStyle.Regular;
            if (bold == FontStyleMode.True) style |= FontStyle.Bold;
            if (underline == FontStyleMode.True) style |= FontStyle.Underline;
            float size = (float)Math.Max(1.0, Size * zoom);
            return new Font(Name ?? "Arial", size, style, GraphicsUnit.Point);
        }
    }
}

namespace PerpetuumSoft.Instrumentation.Model
{
    // Element list that records the owner of each element added, so a change to any element
    // reaches the Instrument and the widget repaints.
    public class ElementCollection : Collection<Element>
    {
        private readonly object owner;

        internal ElementCollection(object owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Element item)
        {
            base.InsertItem(index, item);
            item.Parent = owner;
            item.NotifyChanged();
        }

        protected override void SetItem(int index, Element item)
        {
            base.SetItem(index, item);
            item.Parent = owner;
            item.NotifyChanged();
        }
    }

    public class Element
    {
        private bool visible = true;
        private Rectangle bounds;

        // The Group or Instrument holding this element.
        internal object Parent;

        public string Name { get; set; }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; NotifyChanged(); }
        }

        // Position and size in unzoomed face coordinates.
        public Rectangle Bounds
        {
            get { return bounds; }
            set { bounds = value; NotifyChanged(); }
        }

        internal void NotifyChanged()
        {
            object p = Parent;
            while (p is Element e) p = e.Parent;
            (p as Instrument)?.OnChanged();
        }

        internal static Rectangle Scale(Rectangle r, double zoom)
        {
            return new Rectangle((int)Math.Round(r.X * zoom), (int)Math.Round(r.Y * zoom),
                (int)Math.Round(r.Width * zoom), (int)Math.Round(r.Height * zoom));
        }

        internal virtual void Paint(Graphics g, double zoom) { }
    }

    // A hidden group hides (and takes out of hit-testing) all its children.
    public class Group : Element
    {
        public Group()
        {
            Elements = new ElementCollection(this);
        }

        public ElementCollection Elements { get; }

        public void Add(Element element)
        {
            Elements.Add(element);
        }
    }

    public class Label : Element
    {
        private string text = string.Empty;
        private FontDescriptor font;
        private Color foreColor = Color.White;

        public Label()
        {
            Font = new FontDescriptor();
        }

        public string Text
        {
            get { return text; }
            set { text = value ?? string.Empty; NotifyChanged(); }
        }

        public FontDescriptor Font
        {
            get { return font; }
            set { font = value ?? new FontDescriptor(); font.Owner = this; NotifyChanged(); }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; NotifyChanged(); }
        }

        // Horizontal placement of the text in Bounds; vertically it is centred.
        public StringAlignment Alignment { get; set; } = StringAlignment.Near;

        internal override void Paint(Graphics g, double zoom)
        {
            if (string.IsNullOrEmpty(text)) return;
            Rectangle r = Scale(Bounds, zoom);
            using (Font f = font.CreateFont(zoom))
            using (Brush b = new SolidBrush(foreColor))
            using (StringFormat sf = new StringFormat())
            {
                sf.Alignment = Alignment;
                sf.LineAlignment = StringAlignment.Center;
                g.DrawString(text, f, b, r, sf);
            }
        }
    }

    // A clickable area on the face, drawn as an outline.
    public class ButtonElement : Element
    {
        public Color BorderColor { get; set; } = Color.DimGray;

        internal override void Paint(Graphics g, double zoom)
        {
            Rectangle r = Scale(Bounds, zoom);
            using (Pen p = new Pen(BorderColor))
            {
                g.DrawRectangle(p, r.X, r.Y, Math.Max(0, r.Width - 1), Math.Max(0, r.Height - 1));
            }
        }
    }
}

namespace PerpetuumSoft.Instrumentation
{
    public class Instrument
    {
        public Instrument()
        {
            Elements = new ElementCollection(this);
        }

        // Top-level elements, painted in order (later ones on top).
        public ElementCollection Elements { get; }

        public event EventHandler Changed;

        public void Add(Element element)
        {
            Elements.Add(element);
        }

        // Finds an element by Name anywhere in the tree, or returns null.
        public Element GetObject(string name)
        {
            return Find(Elements, name);
        }

        private static Element Find(ElementCollection list, string name)
        {
            foreach (Element e in list)
            {
                if (e.Name == name) return e;
                if (e is Group g)
                {
                    Element found = Find(g.Elements, name);
                    if (found != null) return found;
                }
            }
            return null;
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace PerpetuumSoft.Instrumentation.Windows.Forms
{
    public class IndicatorWidget : Control
    {
        private Instrument instrument;
        private double zoomScale = 1.0;

        public IndicatorWidget()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            BackColor = Color.FromArgb(16, 16, 16);
            ForeColor = Color.White;
            Instrument = new Instrument();
        }

        public Instrument Instrument
        {
            get { return instrument; }
            set
            {
                if (instrument != null) instrument.Changed -= OnInstrumentChanged;
                instrument = value;
                if (instrument != null) instrument.Changed += OnInstrumentChanged;
                Invalidate();
            }
        }

        // Factor applied to every element's Bounds (and font size) when painting and hit-testing.
        public double ZoomScale
        {
            get { return zoomScale; }
            set { zoomScale = value; Invalidate(); }
        }

        private void OnInstrumentChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                if (IsHandleCreated) BeginInvoke((MethodInvoker)Invalidate);
            }
            else
            {
                Invalidate();
            }
        }

        // The topmost visible non-group element whose zoomed Bounds contain the point, or null.
        public Element GetElementAt(int x, int y)
        {
            return instrument == null ? null : HitTest(instrument.Elements, new Point(x, y));
        }

        private Element HitTest(ElementCollection list, Point pt)
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                Element e = list[i];
                if (!e.Visible) continue;
                if (e is Group g)
                {
                    Element found = HitTest(g.Elements, pt);
                    if (found != null) return found;
                }
                else if (Element.Scale(e.Bounds, zoomScale).Contains(pt))
                {
                    return e;
                }
            }
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            if (instrument != null) PaintList(e.Graphics, instrument.Elements);
            base.OnPaint(e);
        }

        private void PaintList(Graphics g, ElementCollection list)
        {
            foreach (Element e in list)
            {
                if (!e.Visible) continue;
                if (e is Group grp) PaintList(g, grp.Elements);
                else e.Paint(g, zoomScale);
            }
        }
    }
}
