// Stand-in for DevExpress.Xpf.Docking: only what DXMainWindow uses, built on plain WPF controls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Docking
{
    public class DockLayoutManager : ContentControl
    {
    }

    /// <summary>
    /// Lays its children side by side (Horizontal) or one above another (Vertical), sharing the
    /// space: a child group takes its ItemWidth, every other child an equal star share.
    /// </summary>
    public class LayoutGroup : Grid
    {
        public Orientation Orientation { get; set; }
        public GridLength ItemWidth { get; set; } = new GridLength(1, GridUnitType.Star);

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            for (int i = 0; i < Children.Count; i++)
            {
                UIElement child = Children[i];
                if (Orientation == Orientation.Horizontal)
                {
                    ColumnDefinitions.Add(new ColumnDefinition { Width = (child as LayoutGroup)?.ItemWidth ?? new GridLength(1, GridUnitType.Star) });
                    SetColumn(child, i);
                }
                else
                {
                    RowDefinitions.Add(new RowDefinition());
                    SetRow(child, i);
                }
            }
        }
    }

    /// <summary>
    /// A panel with its Caption as header.
    /// </summary>
    public class LayoutPanel : GroupBox
    {
        public object Caption
        {
            get { return Header; }
            set { Header = value; }
        }

        public bool AllowClose { get; set; }
    }
}
