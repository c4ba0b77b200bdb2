// Stand-in for the ComponentOne C1Ribbon control: own code written from the program's callers.
// The ribbon is a tab strip whose pages each hold rows of buttons (groups split by separators), wrapped to the width.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
    public enum TextImageRelation { Overlay, ImageBeforeText, TextBeforeImage, ImageAboveText, TextAboveImage }
    public enum VisualStyle { Custom, System, Office2007Blue, Office2010Silver }

    public class RibbonItem : Component
    {
        private string text = "", toolTip;
        private bool enabled = true, visible = true;
        internal object parent;
        internal ToolStripItem ui;

        public string Name { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// Description is only stored here and never shown, though the library displays an item's
        /// description.
        /// </summary>
        public string Description { get; set; }
        public string Text { get { return text; } set { text = value ?? ""; Changed(); } }
        public string ToolTip { get { return toolTip; } set { toolTip = value; Changed(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; Changed(); } }
        public bool Visible { get { return visible; } set { bool r = visible != value; visible = value; if (r && (this is RibbonTab || this is RibbonGroup)) Ribbon?.Rebuild(); else Changed(); } }
        public event EventHandler Click;
        public event EventHandler MouseEnter;

        internal C1Ribbon Ribbon
        {
            get { object p = parent; while (p is RibbonItem i) p = i.parent; return p as C1Ribbon; }
        }
        protected virtual void Changed() { Sync(); }
        internal virtual void Sync()
        {
            if (ui == null) return;
            ui.Text = text; ui.ToolTipText = toolTip; ui.Enabled = enabled; ui.Visible = visible;
        }
        internal virtual void Clicked() { OnClick(EventArgs.Empty); }
        protected virtual void OnClick(EventArgs e) { Click?.Invoke(this, e); }
        internal void RaiseMouseEnter() { MouseEnter?.Invoke(this, EventArgs.Empty); (parent as RibbonItem)?.RaiseMouseEnter(); }
        internal virtual void ItemsChanged() { Ribbon?.Rebuild(); }
        internal virtual ToolStripItem CreateUi(bool inMenu)
        {
            ToolStripItem t = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            return Hook(t);
        }
        internal ToolStripItem Hook(ToolStripItem t)
        {
            ui = t;
            t.Click += (s, e) => Clicked();
            t.MouseEnter += (s, e) => RaiseMouseEnter();
            Sync();
            return t;
        }
    }

    public class RibbonItemCollection : Collection<RibbonItem>
    {
        private readonly RibbonItem owner;
        internal RibbonItemCollection(RibbonItem owner) { this.owner = owner; }
        public RibbonItem Add(string text)
        {
            var b = new RibbonButton(text);
            Add(b);
            return b;
        }
        protected override void InsertItem(int index, RibbonItem item) { item.parent = owner; base.InsertItem(index, item); owner.ItemsChanged(); }
        protected override void RemoveItem(int index) { this[index].parent = null; base.RemoveItem(index); owner.ItemsChanged(); }
        protected override void ClearItems() { foreach (var i in this) i.parent = null; base.ClearItems(); owner.ItemsChanged(); }
        protected override void SetItem(int index, RibbonItem item) { item.parent = owner; base.SetItem(index, item); owner.ItemsChanged(); }
    }

    public class RibbonGroupCollection : Collection<RibbonGroup>
    {
        private readonly RibbonTab owner;
        internal RibbonGroupCollection(RibbonTab owner) { this.owner = owner; }
        protected override void InsertItem(int index, RibbonGroup item) { item.parent = owner; base.InsertItem(index, item); owner.ItemsChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); owner.ItemsChanged(); }
        protected override void ClearItems() { base.ClearItems(); owner.ItemsChanged(); }
    }

    public class RibbonTabCollection : Collection<RibbonTab>
    {
        private readonly C1Ribbon owner;
        internal RibbonTabCollection(C1Ribbon owner) { this.owner = owner; }
        protected override void InsertItem(int index, RibbonTab item) { item.parent = owner; base.InsertItem(index, item); owner.Rebuild(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); owner.Rebuild(); }
        protected override void ClearItems() { base.ClearItems(); owner.Rebuild(); }
    }

    public class RibbonButton : RibbonItem
    {
        private Image largeImage, smallImage;
        public RibbonButton() { }
        public RibbonButton(string text) { Text = text; }
        public Image LargeImage { get { return largeImage; } set { largeImage = value; Changed(); } }
        public Image SmallImage { get { return smallImage; } set { smallImage = value; Changed(); } }
        /// <summary>
        /// TextImageRelation is only stored and never read here: Sync always puts a bar button's
        /// image above its text, whereas the library lays a button out by this value.
        /// </summary>
        public TextImageRelation TextImageRelation { get; set; }
        internal override void Sync()
        {
            base.Sync();
            if (ui == null) return;
            ui.Image = largeImage ?? smallImage;
            if (!(ui is ToolStripMenuItem))
            {
                ui.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
                ui.ImageScaling = ToolStripItemImageScaling.None;
            }
        }
    }

    public class RibbonToggleButton : RibbonButton
    {
        private bool pressed;
        public bool CanDepress { get; set; } = true;
        public bool Pressed { get { return pressed; } set { pressed = value; Changed(); } }
        internal override void Clicked()
        {
            if (!pressed) Pressed = true;
            else if (CanDepress) Pressed = false;
            base.Clicked();
        }
        internal override void Sync()
        {
            base.Sync();
            if (ui is ToolStripButton b) b.Checked = pressed;
            else if (ui is ToolStripMenuItem m) m.Checked = pressed;
        }
    }

    public class RibbonCheckBox : RibbonItem
    {
        private bool check;
        public bool Checked { get { return check; } set { check = value; Changed(); } }
        internal override void Clicked() { Checked = !check; base.Clicked(); }
        internal override void Sync()
        {
            base.Sync();
            if (ui is ToolStripButton b) b.Checked = check;
            else if (ui is ToolStripMenuItem m) m.Checked = check;
        }
    }

    public class RibbonMenu : RibbonButton
    {
        public RibbonMenu() { Items = new RibbonItemCollection(this); }
        public RibbonItemCollection Items { get; }
        public event EventHandler DropDown;
        internal override void ItemsChanged() { }
        internal override void Clicked() { }
        internal override ToolStripItem CreateUi(bool inMenu)
        {
            ToolStripDropDownItem d = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            d.DropDownItems.Add(new ToolStripMenuItem(" "));
            d.DropDownOpening += (s, e) =>
            {
                DropDown?.Invoke(this, EventArgs.Empty);
                d.DropDownItems.Clear();
                foreach (var i in Items) d.DropDownItems.Add(i.CreateUi(true));
            };
            Hook(d);
            return d;
        }
    }

    /// <summary>
    /// Fill flattens a toolbar's items into the group's row like any other button, with no frame of
    /// their own, unlike the library, which shows them together as a small toolbar.
    /// </summary>
    public class RibbonToolBar : RibbonItem
    {
        public RibbonToolBar() { Items = new RibbonItemCollection(this); }
        public RibbonItemCollection Items { get; }
    }

    /// <summary>
    /// A group's Text is never drawn as a caption here; it only becomes the launcher button's
    /// tooltip, whereas the library shows the group's name under its items.
    /// </summary>
    public class RibbonGroup : RibbonItem
    {
        public RibbonGroup() { Items = new RibbonItemCollection(this); }
        public RibbonItemCollection Items { get; }
        public event EventHandler DialogLauncherClick;
        internal bool HasLauncher { get { return DialogLauncherClick != null; } }
        internal void Launch() { DialogLauncherClick?.Invoke(this, EventArgs.Empty); }
    }

    public class RibbonTab : RibbonItem
    {
        public RibbonTab() { Groups = new RibbonGroupCollection(this); }
        public RibbonGroupCollection Groups { get; }
    }

    /// <summary>
    /// These three holders draw nothing here, and the ribbon never shows the ones set on it, unlike
    /// the library's application menu, quick access toolbar and config toolbar.
    /// </summary>
    public class RibbonApplicationMenu : RibbonItem { }
    public class RibbonQat : RibbonItem { }
    public class RibbonConfigToolBar : RibbonItem { }

    public class C1Ribbon : Control, ISupportInitialize
    {
        private readonly TabControl strip = new TabControl();
        private bool initializing, dirty;
        private RibbonTab pending;

        public C1Ribbon()
        {
            Tabs = new RibbonTabCollection(this);
            Dock = DockStyle.Top;
            Height = 104;
            strip.Dock = DockStyle.Fill;
            Controls.Add(strip);
        }

        public RibbonTabCollection Tabs { get; }
        public RibbonApplicationMenu ApplicationMenuHolder { get; set; }
        public RibbonConfigToolBar ConfigToolBarHolder { get; set; }
        public RibbonQat QatHolder { get; set; }
        /// <summary>
        /// VisualStyle is only stored and never changes how anything is drawn here, whereas the
        /// library restyles the ribbon by it.
        /// </summary>
        public VisualStyle VisualStyle { get; set; }

        public RibbonTab SelectedTab
        {
            get { return dirty ? pending : strip.SelectedTab?.Tag as RibbonTab; }
            set
            {
                pending = value;
                foreach (TabPage p in strip.TabPages) if (p.Tag == value) strip.SelectedTab = p;
            }
        }

        public void BeginInit() { initializing = true; }
        public void EndInit() { initializing = false; Rebuild(); }

        internal void Rebuild()
        {
            dirty = true;
            if (initializing) return;
            RibbonTab sel = SelectedTab;
            strip.SuspendLayout();
            foreach (TabPage p in strip.TabPages) p.Dispose();
            strip.TabPages.Clear();
            foreach (RibbonTab tab in Tabs)
            {
                if (!tab.Visible) continue;
                var page = new TabPage(tab.Text) { Tag = tab };
                var ts = new ToolStrip { Dock = DockStyle.Top, LayoutStyle = ToolStripLayoutStyle.Flow, GripStyle = ToolStripGripStyle.Hidden, ImageScalingSize = new Size(32, 32) };
                ts.SizeChanged += (s, e) => Fit();
                foreach (RibbonGroup g in tab.Groups)
                {
                    if (!g.Visible) continue;
                    if (ts.Items.Count > 0) ts.Items.Add(new ToolStripSeparator());
                    Fill(ts, g.Items);
                    if (g.HasLauncher)
                    {
                        var l = new ToolStripButton("...") { ToolTipText = g.Text };
                        l.Click += (s, e) => g.Launch();
                        ts.Items.Add(l);
                    }
                }
                page.Controls.Add(ts);
                strip.TabPages.Add(page);
            }
            strip.ResumeLayout();
            dirty = false;
            if (sel != null) SelectedTab = sel;
        }

        // The ribbon is as tall as the rows of buttons of its fullest tab. The rows are set anew while the
        // ribbon itself is laid out, where a height set at once would be undone, so it is fitted afterwards.
        private void Fit()
        {
            if (IsHandleCreated) BeginInvoke((MethodInvoker)delegate
            {
                int rows = 0;
                foreach (TabPage p in strip.TabPages) foreach (Control ts in p.Controls) rows = Math.Max(rows, ts.Height);
                Height = Math.Max(104, rows + strip.Height - strip.DisplayRectangle.Height);
            });
        }

        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); Fit(); }

        private static void Fill(ToolStrip ts, RibbonItemCollection items)
        {
            foreach (RibbonItem i in items)
            {
                if (i is RibbonToolBar tb) Fill(ts, tb.Items);
                else ts.Items.Add(i.CreateUi(false));
            }
        }
    }
}
