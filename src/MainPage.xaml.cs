/*
 * Start page. When constructed, it sends an asynchronous status request to a web endpoint and
 * shows a welcome message if the request succeeds. Its buttons either open the contact list page
 * or show usage notes in a message box.
 */
using System;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;

namespace AiQunFa
{
    public partial class MainPage : PhoneApplicationPage
    {
        // 构造函数
        public MainPage()
        {
            InitializeComponent();
            // The downloaded text is never read. Only whether the request failed decides if the
            // welcome message appears.
            WebClient webClient = new WebClient ();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
            Uri url = new Uri("http://api.example/API/WPApp/GetStatus/Default.aspx?appID=1");
            webClient.DownloadStringAsync(url);
        }

         void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
 
             // On any error the handler returns without a message, so without a connection the
             // page shows nothing.
             if (e.Error != null)
             {
                 this.Dispatcher.BeginInvoke(delegate()
                 {
                 });

                 return;
             }
             MessageBox.Show ("感谢您使用【爱群发软件】使用前请阅读使用说明 :)");
        }

        //花名册
         private   void button2_Click(object sender, RoutedEventArgs e)
         {
             // Relative URI of the contact list page, and Back from there returns here.
             NavigationService.Navigate(new Uri("/ContactList.xaml", UriKind.Relative));
         }

        //说明
         private void button1_Click(object sender, RoutedEventArgs e)
         {
             AboutUSMethod();
         }

        //说明
         private void AboutUSMethod()
         {
             StringBuilder strAboutUs = new StringBuilder();
             strAboutUs.AppendLine("----说明----");
             strAboutUs.AppendLine("1.本程序属于测试阶段，如有问题请和我联系.");
             strAboutUs.AppendLine("2.本程序不会修改手机中的任何设置，请放心使用");
             strAboutUs.AppendLine("3.使用群发时，请关闭设置中的“群发功能”-该功能将使手机开启彩信");
             strAboutUs.AppendLine("4.可以通过3种方式进行群发短信: 1.标记发送(没有手机号的默认为非标记），2.选择发送，3.列表发送（列表中未被删除的剩余项目)");
             strAboutUs.AppendLine("5.程序暂不支持数据存储功能,请勿轻易在使用中退出。 短信群发后，手机将保存其到系统短信列表，可以用作下次群发");
             strAboutUs.AppendLine("作者：张三 Q:10000000");
             MessageBox.Show(strAboutUs.ToString (), "说明", MessageBoxButton.OK);
         }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
