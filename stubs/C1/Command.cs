// Stand-in for the ComponentOne C1Command controls (docking tab, tab page, command holder):
// own code written from the program's callers, built on TabControl/TabPage.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
    public enum OutlineModeEnum { Full, Start }
    public enum TabStyleEnum { Default, Office2003, VisualStudio2010 }
    public enum VisualStyle { Custom, System, Office2010Silver }

    public class TabPageEventArgs : EventArgs
    {
        public TabPageEventArgs(C1DockingTabPage page) { Page = page; }
        public C1DockingTabPage Page { get; }
    }
    public class TabPageCancelEventArgs : CancelEventArgs
    {
        public TabPageCancelEventArgs(C1DockingTabPage page) { Page = page; }
        public C1DockingTabPage Page { get; }
    }
    public class SelectedIndexChangingEventArgs : CancelEventArgs
    {
        public SelectedIndexChangingEventArgs(int newIndex) { NewIndex = newIndex; }
        public int NewIndex { get; }
    }
    public delegate void TabPageEventHandler(object sender, TabPageEventArgs e);
    public delegate void TabPageCancelEventHandler(object sender, TabPageCancelEventArgs e);
    public delegate void SelectedIndexChangingEventHandler(object sender, SelectedIndexChangingEventArgs e);

    public class C1DockingTab : TabControl, ISupportInitialize
    {
        public event SelectedIndexChangingEventHandler SelectedIndexChanging;
        public event TabPageCancelEventHandler TabPageClosing;
        public event TabPageEventHandler TabPageClosed;

        public bool CanCloseTabs { get; set; }
        public bool CanMoveTabs { get; set; }
        public bool KeepClosedPages { get; set; } = true;
        public OutlineModeEnum OutlineMode { get; set; }
        public bool SelectedTabBold { get; set; }
        public bool ShowTabList { get; set; }
        public bool TabAreaBorder { get; set; }
        public int TabAreaSpacing { get; set; }
        public bool TabsCanFocus { get; set; } = true;
        public int TabsSpacing { get; set; }
        public TabStyleEnum TabStyle { get; set; }
        public VisualStyle VisualStyleBase { get; set; }

        public new C1DockingTabPage SelectedTab
        {
            get { return base.SelectedTab as C1DockingTabPage; }
            set { base.SelectedTab = value; }
        }

        public void BeginInit() { }
        public void EndInit() { }
        // TabControl already keeps the selected tab in view.
        public void ScrollToSelectedTab() { }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            if (e.Cancel || SelectedIndexChanging == null) return;
            var a = new SelectedIndexChangingEventArgs(e.TabPageIndex);
            SelectedIndexChanging(this, a);
            e.Cancel = a.Cancel;
        }

        protected override Control.ControlCollection CreateControlsInstance() { return new PageCollection(this); }

        // Mono's TabControl keeps the index of a removed selected page until the removal ends, and a focus move
        // inside the removal reads that page: a page holding the focus hands it to the tab control first.
        class PageCollection : ControlCollection
        {
            private readonly TabControl owner;
            public PageCollection(TabControl owner) : base(owner) { this.owner = owner; }
            public override void Remove(Control value)
            {
                var container = owner.GetContainerControl() as ContainerControl;
                Control active = container?.ActiveControl;
                if (active != null && (active == value || value.Contains(active))) container.ActiveControl = owner;
                base.Remove(value);
            }
        }

        // Middle click on a tab closes it, as the close button does.
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!CanCloseTabs || e.Button != MouseButtons.Middle) return;
            for (int i = 0; i < TabCount; i++)
                if (GetTabRect(i).Contains(e.Location) && TabPages[i] is C1DockingTabPage p) { CloseTab(p); break; }
        }

        public bool CloseTab(C1DockingTabPage page)
        {
            if (page.Parent != this) return false;
            if (base.SelectedTab != page) base.SelectedTab = page;
            var c = new TabPageCancelEventArgs(page);
            TabPageClosing?.Invoke(this, c);
            if (c.Cancel) return false;
            int i = TabPages.IndexOf(page);
            TabPages.Remove(page);
            if (TabCount > 0) SelectedIndex = Math.Min(i, TabCount - 1);
            TabPageClosed?.Invoke(this, new TabPageEventArgs(page));
            if (!KeepClosedPages) page.Dispose();
            return true;
        }
    }

    public class C1DockingTabPage : TabPage
    {
        public Color TabBackColor { get; set; } = SystemColors.Control;
        public Color TabBackColorSelected { get; set; } = SystemColors.Window;
        // Showing a page brings it to the front of its tab control.
        public new void Show()
        {
            base.Show();
            if (Parent is C1DockingTab t) t.SelectedTab = this;
        }
        public void Close()
        {
            if (Parent is C1DockingTab t) t.CloseTab(this);
            else Dispose();
        }
    }

    public class C1CommandHolder : Component, ISupportInitialize
    {
        public C1CommandHolder() { }
        public C1CommandHolder(IContainer container) { container?.Add(this); }
        /// <summary>
        /// The owner argument is ignored and Owner stays null in this stub, whereas the library's
        /// method ties the new holder to the control it is given.
        /// </summary>
        public static C1CommandHolder CreateCommandHolder(Control owner) { return new C1CommandHolder(); }
        public Control Owner { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
