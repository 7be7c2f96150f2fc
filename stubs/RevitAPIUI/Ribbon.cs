// Stands in for Autodesk.Revit.UI's ribbon classes: every panel and item mirrors into an Autodesk.Windows object in
// ComponentManager.Ribbon (Tag points back at the Revit.UI item). Images are WPF ImageSources in Revit; they are kept
// untyped underneath so the stand-in loads under Mono, where WPF is absent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Autodesk.Revit.UI.Events;
using W = Autodesk.Windows;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// Each Revit.UI item builds its Autodesk.Windows counterpart when it is constructed and passes
    /// its text, tooltip, enabled and visible state through to that object, so the two never hold
    /// separate copies of those. A panel finds its wrapper again from the native panel through a
    /// weak table. Button images are copied from the data once, at creation. Pulldown and split
    /// buttons add their push buttons to the native list button's items. A combo box's first added
    /// member becomes current, and setting Current to a different member raises CurrentChanged;
    /// nothing here raises DropDownClosed.
    /// </summary>
    public enum RibbonItemType { PushButton, PulldownButton, SplitButton, ToggleButton, RadioButtonGroup, ComboBoxMember, ComboBox, TextBox }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name) { Text = text; }
        internal object image, largeImage;
        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text) { AssemblyName = assemblyName; ClassName = className; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public class ComboBoxData : RibbonItemData
    {
        public ComboBoxData(string name) : base(name) { }
    }

    public class ComboBoxMemberData : RibbonItemData
    {
        public ComboBoxMemberData(string name, string text) : base(name) { Text = text; }
        public string GroupName { get; set; }
        object image;
        public ImageSource Image { get => (ImageSource)image; set => image = value; }
    }

    public class RibbonPanel
    {
        internal readonly W.RibbonPanel native;
        readonly List<RibbonItem> items = new List<RibbonItem>();
        static readonly ConditionalWeakTable<W.RibbonPanel, RibbonPanel> panels = new ConditionalWeakTable<W.RibbonPanel, RibbonPanel>();
        internal RibbonPanel(W.RibbonPanel native) { this.native = native; panels.Add(native, this); }
        internal static RibbonPanel Of(W.RibbonPanel p) => panels.TryGetValue(p, out RibbonPanel r) ? r : null;
        public string Name => native.Source.Name;
        public string Title { get => native.Source.Title; set => native.Source.Title = value; }
        public bool Enabled { get => native.IsEnabled; set => native.IsEnabled = value; }
        public bool Visible { get => native.IsVisible; set => native.IsVisible = value; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item = RibbonItem.Create(itemData);
            items.Add(item);
            native.Source.Items.Add(item.native);
            return item;
        }

        public void AddSeparator() => native.Source.Items.Add(new W.RibbonSeparator());
        public IList<RibbonItem> GetItems() => items.ToList();
    }

    public abstract class RibbonItem
    {
        internal readonly W.RibbonItem native;
        protected RibbonItem(RibbonItemData data, W.RibbonItem native)
        {
            this.native = native;
            native.Tag = this;
            native.Id = native.Name = Name = data.Name;
            native.Text = native.AutomationName = data.Text ?? data.Name;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
        }

        internal static RibbonItem Create(RibbonItemData data)
        {
            switch (data)
            {
                case PushButtonData p: return new PushButton(p);
                case SplitButtonData s: return new SplitButton(s);
                case PulldownButtonData p: return new PulldownButton(p);
                case ComboBoxData c: return new ComboBox(c);
                default: throw new Autodesk.Revit.Exceptions.ArgumentException("Unsupported ribbon item data " + data.GetType().Name);
            }
        }

        W.RibbonItem getRibbonItem() => native;
        public string Name { get; }
        public string ItemText { get => native.Text; set => native.Text = native.AutomationName = value; }
        public string ToolTip { get => native.ToolTip as string; set => native.ToolTip = value; }
        public string LongDescription { get; set; }
        public bool Enabled { get => native.IsEnabled; set => native.IsEnabled = value; }
        public bool Visible { get => native.IsVisible; set => native.IsVisible = value; }
        public abstract RibbonItemType ItemType { get; }
    }

    public abstract class RibbonButton : RibbonItem
    {
        object image, largeImage;
        internal RibbonButton(ButtonData data, W.RibbonItem native) : base(data, native) { image = data.image; largeImage = data.largeImage; }
        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data, new W.RibbonButton())
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
        }
        public string AssemblyName { get; set; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; set; }
        public override RibbonItemType ItemType => RibbonItemType.PushButton;
    }

    public class PulldownButton : RibbonButton
    {
        readonly List<PushButton> buttons = new List<PushButton>();
        internal PulldownButton(PulldownButtonData data, W.RibbonListButton native = null) : base(data, native ?? new W.RibbonListButton()) { }
        public override RibbonItemType ItemType => RibbonItemType.PulldownButton;

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var b = new PushButton(buttonData);
            buttons.Add(b);
            ((W.RibbonListButton)native).Items.Add(b.native);
            return b;
        }
        public void AddSeparator() => ((W.RibbonListButton)native).Items.Add(new W.RibbonSeparator());
        public IList<PushButton> GetItems() => buttons.ToList();
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data) : base(data, new W.RibbonSplitButton()) { }
        public override RibbonItemType ItemType => RibbonItemType.SplitButton;
    }

    public class ComboBoxMember
    {
        internal ComboBoxMember(ComboBoxMemberData data) { Name = data.Name; ItemText = data.Text; GroupName = data.GroupName; }
        public string Name { get; }
        public string ItemText { get; set; }
        public string GroupName { get; }
    }

    public class ComboBox : RibbonItem
    {
        readonly List<ComboBoxMember> members = new List<ComboBoxMember>();
        ComboBoxMember current;
        internal ComboBox(ComboBoxData data) : base(data, new W.RibbonCombo()) { }
        public override RibbonItemType ItemType => RibbonItemType.ComboBox;
        public event EventHandler<ComboBoxCurrentChangedEventArgs> CurrentChanged;
        public event EventHandler<ComboBoxDropDownClosedEventArgs> DropDownClosed;

        public ComboBoxMember AddItem(ComboBoxMemberData memberData)
        {
            var m = new ComboBoxMember(memberData);
            members.Add(m);
            ((W.RibbonCombo)native).Items.Add(m);
            if (current == null) current = m;
            return m;
        }
        public IList<ComboBoxMember> GetItems() => members.ToList();

        public ComboBoxMember Current
        {
            get => current;
            set
            {
                ComboBoxMember old = current;
                current = value;
                ((W.RibbonCombo)native).Current = value;
                if (old != value) CurrentChanged?.Invoke(this, new ComboBoxCurrentChangedEventArgs(old, value));
            }
        }
    }
}
