// Stand-in for DevExpress.Xpf.Editors: only what DXMainWindow uses, built on plain WPF controls.
// EditValueChanged fires only when the value really changes.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class TextEdit : TextBox
    {
        public event EventHandler EditValueChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class PasswordBoxEdit : ContentControl
    {
        private readonly PasswordBox box = new PasswordBox();

        public event EventHandler EditValueChanged;

        public PasswordBoxEdit()
        {
            Content = box;
            box.PasswordChanged += (s, e) => EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public string Password
        {
            get { return box.Password; }
            set { if (box.Password != value) box.Password = value; }
        }
    }

    public class CheckEdit : CheckBox
    {
        public event EventHandler EditValueChanged;

        /// <summary>
        /// Only Checked and Unchecked raise EditValueChanged here. Moving to the indeterminate
        /// state raises nothing, unlike the real CheckEdit, whose EditValue then changes to null.
        /// </summary>
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            IsEditable = true;
        }
    }
}
