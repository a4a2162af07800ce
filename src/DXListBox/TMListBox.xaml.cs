using System;

namespace DXListBox
{
    /// <summary>
    /// TMListBox.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class TMListBox : System.Windows.Controls.UserControl
    {
        private int nFontSize = 12;
        private System.Windows.Media.SolidColorBrush scBrush = System.Windows.Media.Brushes.White;
        public int logCount = 0;

        public TMListBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 리스트 박스 출력
        /// </summary>
        /// <param name="str">출력할 문자열</param>
        public void Write(string str)
        {
            // Marshals onto the UI thread so that socket callbacks and the background insert
            // thread can log here. The line is built when the dispatcher runs it, so its timestamp
            // can be slightly later than the call.
            this.Dispatcher.BeginInvoke(new Action(delegate ()
            {
                System.Windows.Controls.Label label = new System.Windows.Controls.Label();
                label.Foreground = scBrush;
                label.Content = DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss] ") + str;
                label.FontSize = nFontSize;

                // How many Items are in? If more than 100 Delete first item.
                _sp.Children.Add( label );

                // This caps the list at 101 lines. logCount rises to 101 over the first 101
                // writes, and after that each new line drops the oldest one.
                if(logCount > 100)
                {
                    _sp.Children.RemoveAt(0);
                }
                else
                    logCount++;

                // Keeps the newest entry in view after each add.
                scrollViewer.ScrollToBottom();
            }));
        }

        /// <summary>
        /// 리스트 박스 제거
        /// </summary>
        public void Clear()
        {
            _sp.Children.Clear();
            logCount = 0;
        }

        /// <summary>
        /// 폰트 크기 설정
        /// </summary>
        /// <param name="nSize">폰트 크기</param>
        public void SetFontSize(int nSize)
        {
            // Affects only lines written after this call. Existing labels keep the size they were
            // created with.
            nFontSize = nSize;
        }

        /// <summary>
        /// 폰트 색상 설정
        /// </summary>
        /// <param name="brush">색상</param>
        public void SetForeGround(System.Windows.Media.SolidColorBrush brush)
        {
            // Like the font size, the brush is read when each label is created, so earlier lines
            // keep their colour.
            scBrush = brush;
        }

        /// <summary>
        /// 배경색상 설정
        /// </summary>
        /// <param name="brush"></param>
        public void SetBackground(System.Windows.Media.SolidColorBrush brush)
        {
            _grid.Background = brush;
        }
    }
}
