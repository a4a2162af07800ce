namespace JalreRia
{
    /// <summary>
    /// ucIPList.xaml에 대한 상호 작용 논리: one row of the connection list.
    /// </summary>
    public partial class ucIPList : System.Windows.Controls.UserControl
    {
        public ucIPList()
        {
            this.InitializeComponent();
        }
    }
}
