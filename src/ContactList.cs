/*
 * Lets the user pick contacts from a multiselect list and then hand their phone numbers to the SMS
 * compose task, mark them as favorites, or remove them from the list. The constructor builds every
 * application bar button and menu item once. The IsSelectionEnabled change handler swaps which of
 * them sit on the bar, and the selection change handler enables or disables them by position, so
 * both rely on the same order of Buttons and MenuItems. Each send handler joins numbers with
 * semicolons and names with commas, shows the names, then passes the numbers to
 * SendMessageUsingAPI. Removals go through the list's ItemsSource as an IList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;

//导入的数据
using Microsoft.Phone.UserData;

//实现接口
using System.Collections;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Text;
using Microsoft.Phone.Tasks;
using AiQunFa.Data;

namespace AiQunFa
{
    public partial class ContactList : PhoneApplicationPage
    {
        /// <summary>
        /// The bar items are created once and re-added by WPContactList_IsSelectionEnabledChanged,
        /// so the same instances and click handlers are reused every time the mode changes.
        /// </summary>
        private ApplicationBarIconButton select;
        private ApplicationBarIconButton send;
        private ApplicationBarMenuItem markAsFavorite;
        private ApplicationBarMenuItem markAsUnFavorite;

        private ApplicationBarMenuItem sendToAllFavorites;
        private ApplicationBarIconButton delete;

        private ApplicationBarMenuItem deleteAllUnFavorite;
        private ApplicationBarMenuItem sendToAllInList;//发送列表中所有未被删除的项目

        public ContactList()
        {
            InitializeComponent();

            select = new ApplicationBarIconButton();
            select.IconUri = new Uri("/Images/ApplicationBar.Select.png", UriKind.RelativeOrAbsolute);
            select.Text = "选择列表";
            select.Click += new EventHandler(select_Click);

            send = new ApplicationBarIconButton();
            send.IconUri = new Uri("/Images/ApplicationBar.Check.png", UriKind.RelativeOrAbsolute);
            send.Text = "发送";
            send.Click += new EventHandler(send_Click);

            markAsFavorite = new ApplicationBarMenuItem();
            markAsFavorite.Text = "标记为常用联系人";
            markAsFavorite.Click += new EventHandler(markAsFavorite_Click);

            markAsUnFavorite = new ApplicationBarMenuItem();
            markAsUnFavorite.Text = "标记为非常用联系人";
            markAsUnFavorite.Click += new EventHandler(markAsUnFavorite_Click);

            sendToAllFavorites = new ApplicationBarMenuItem();
            sendToAllFavorites.Text = "群发给所有常用联系人";
            sendToAllFavorites.Click += new EventHandler(sendToAllFavorites_Click);

            delete = new ApplicationBarIconButton();
            delete.IconUri = new Uri("/Images/ApplicationBar.Delete.png", UriKind.RelativeOrAbsolute);
            delete.Text = "删除";
            delete.Click += new EventHandler(delete_Click);

            deleteAllUnFavorite = new ApplicationBarMenuItem();
            deleteAllUnFavorite.Text = "删除所有非常用联系人";
            deleteAllUnFavorite.Click += new EventHandler(deleteAllUnFavorite_Click);

            sendToAllInList = new ApplicationBarMenuItem();
            sendToAllInList.Text = "发送列表中的条目";
            sendToAllInList.Click += new EventHandler(sendToAllInList_Click);

        }

        /// <summary>
        /// Sends to every entry still in the list, favorite or not, so entries removed by the
        /// delete commands are left out. With two entries the numbers read "A;B;".
        /// </summary>
        void sendToAllInList_Click(object sender, EventArgs e)
        {
            //获取phone 
            StringBuilder strPhone = new StringBuilder();
            //获取姓名
            StringBuilder strUserName = new StringBuilder();
            strUserName.Append("全部列表:");

            foreach (WPContact contact in WPContactList.Items)
            {
                strPhone.Append(contact.PhoneNumber + ";");
                strUserName.Append(contact.UserName + ",");
            }

            MessageBox.Show(strUserName.ToString());
            SendMessageUsingAPI(strPhone.ToString());

        }

        /// <summary>
        /// Collects only entries whose Favorite is true. Entries loaded without a mobile number
        /// start as non-favorites in WPContacts, so they are skipped unless marked by hand.
        /// </summary>
        void sendToAllFavorites_Click(object sender, EventArgs e)
        {
            //获取phone 
           StringBuilder strPhone= new StringBuilder ();
            //获取姓名
            StringBuilder  strUserName = new StringBuilder();
            foreach (WPContact contact in WPContactList.Items)
            {
                if (contact.Favorite == true)
                {
                    strPhone.Append(contact.PhoneNumber + ";");
                    strUserName.Append(contact.UserName + ",");

                }
            }

            MessageBox.Show("全部 常用联系人：" + strUserName.ToString());

            // If no favorite exists the string stays empty, and SendMessageUsingAPI shows its
            // nothing-to-send message instead of opening the composer.
            SendMessageUsingAPI(strPhone.ToString());
        }

        //发送短信
        void send_Click(object sender, EventArgs e)
        {
            //获取phone 
           StringBuilder strPhone= new StringBuilder ();
           //获取姓名
           StringBuilder strUserName = new StringBuilder();
            // Uses only the checked items. Each one adds its number plus ";" even when the number
            // is empty, so a single selected entry with no mobile yields ";" and still opens the
            // composer.
            foreach (WPContact contact in WPContactList .SelectedItems)
            {
                strPhone.Append(contact.PhoneNumber + ";");
                strUserName.Append(contact.UserName + ",");
            }

            MessageBox.Show("已选择:" + strUserName.ToString());
            SendMessageUsingAPI(strPhone.ToString());

        }

        //标记为非常用联系人
        void markAsUnFavorite_Click(object sender, EventArgs e)
        {
            int i = 0;
            foreach (WPContact c in WPContactList.SelectedItems)
            {
                // Each assignment raises PropertyChanged on the contact, so bound item templates
                // refresh. The counter only feeds the message.
                c.Favorite= false;
                i++;
            }

            MessageBox.Show(i.ToString ()+"个项目标记为 非常用联系人");
        }

        //标记为常用联系人
        void markAsFavorite_Click(object sender, EventArgs e)
        {
            int i = 0;
            foreach (WPContact c in WPContactList.SelectedItems)
            {
                c.Favorite = true;
                i++;
            }

            MessageBox.Show(i.ToString() + "个项目标记为 常用联系人");
        }


        //删除所有非常用联系人
        void deleteAllUnFavorite_Click(object sender, EventArgs e)
        {
            // Removal goes through the source collection, so ItemsSource has to implement IList
            // for this cast to give a list.
            IList list = WPContactList.ItemsSource as IList;
            int removed = 0;

            // Walks backward so that removing index n leaves the indexes still to visit unchanged.
            // This relies on Items and the source list sharing one order. Example: [fav, non, non]
            // removes index 2, then index 1, and reports 2.
            for (int index = WPContactList.Items.Count - 1; index >= 0; index--)
            {
                if (!((WPContact)(WPContactList.Items[index])).Favorite)
                {
                    list.RemoveAt(index);
                    removed++;
                }
            }


            MessageBox.Show(removed.ToString() + "个 非常用联系人 条目已删除");
        }

        //删除
        void delete_Click(object sender, EventArgs e)
        {

            IList list = WPContactList.ItemsSource as IList;

            //获取名称
            StringBuilder strUserName= new StringBuilder ();

            // Always takes the first selected item and removes it from the source. The loop relies
            // on that removal also dropping the item from SelectedItems, which is what makes the
            // count shrink.
            while (WPContactList.SelectedItems.Count > 0)
            {
                strUserName.Append( ((WPContact)(WPContactList.SelectedItems[0])).UserName + "，");
                list.Remove(WPContactList.SelectedItems[0]);
            }

            MessageBox.Show("所选条目"+ strUserName.ToString() + "已删除");
        }

        void select_Click(object sender, EventArgs e)
        {
            // Turns on checkbox mode, and the change handler then rebuilds the bar for it.
            WPContactList.IsSelectionEnabled = true;
        }

        //选择改变事件
        private void WPContactList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Positions matter here. In selection mode Buttons[0] is send and Buttons[1] is
            // delete, while in normal mode Buttons[0] is select and there is no second button.
            MultiselectList list = (MultiselectList)sender;

            ApplicationBarIconButton button1 =
             (ApplicationBarIconButton)ApplicationBar.Buttons[0];
            // This button is not on the bar, so setting its IsEnabled has no visible effect when
            // the first button is not send.
            ApplicationBarIconButton button2 = new ApplicationBarIconButton();

            // The first button's text tells the two bar layouts apart.
            if (button1.Text == "发送")
                 button2 = (ApplicationBarIconButton)ApplicationBar.Buttons[1];

            if (list.IsSelectionEnabled)
            {

            // In selection mode MenuItems 0 to 2 are markAsFavorite, markAsUnFavorite and
            // sendToAllFavorites. deleteAllUnFavorite and sendToAllInList are not touched here and
            // keep their state.
            ApplicationBarMenuItem menuItem1 =
              (ApplicationBarMenuItem)ApplicationBar.MenuItems[0];

             ApplicationBarMenuItem menuItem2 =    

              (ApplicationBarMenuItem)ApplicationBar.MenuItems[1];

               ApplicationBarMenuItem menuItem3 =

              (ApplicationBarMenuItem)ApplicationBar.MenuItems[2];

                // Selection-dependent commands are usable only while at least one item is checked,
                // and unchecking the last item disables them again.
                if (list.SelectedItems.Count > 0)
                {

                    button1.IsEnabled =
                    menuItem1.IsEnabled =
                    menuItem2.IsEnabled =
                    menuItem3.IsEnabled = button2.IsEnabled=true ;
                }
                else
                {
                    button1.IsEnabled =
                    menuItem1.IsEnabled =
                    menuItem2.IsEnabled =
                    menuItem3.IsEnabled =button2.IsEnabled = false;


                }


            }
            else
            {
                    // Outside selection mode button1 is the select button, and it is kept enabled.
                    button1.IsEnabled = button2.IsEnabled= true;


            }


        }

        /// <summary>
        /// Clears the bar and rebuilds it for the new mode. The order of the Add calls fixes the
        /// indexes that WPContactList_SelectionChanged reads.
        /// </summary>
        private void WPContactList_IsSelectionEnabledChanged(object sender,
   System.Windows.DependencyPropertyChangedEventArgs e)
        {
            //Remove All buttons and menu items.
            while (ApplicationBar.Buttons.Count > 0)
                ApplicationBar.Buttons.RemoveAt(0);

            while (ApplicationBar.MenuItems.Count > 0)
                ApplicationBar.MenuItems.RemoveAt(0);

            if ((bool)e.NewValue)
            {
                ApplicationBar.Buttons.Add(send);
                // Selection-dependent items start disabled because nothing is checked yet when the
                // mode opens.
                send.IsEnabled = false;


                ApplicationBar.Buttons.Add(delete);
   
                delete.IsEnabled = false;


                ApplicationBar.MenuItems.Add(markAsFavorite);
                markAsFavorite.IsEnabled = false;

                ApplicationBar.MenuItems.Add(markAsUnFavorite);
                markAsUnFavorite.IsEnabled = false;

                ApplicationBar.MenuItems.Add(sendToAllFavorites);
                sendToAllFavorites.IsEnabled = false;
       
            
                // These two act on the whole list rather than the selection, so they are added
                // without being disabled.
                ApplicationBar.MenuItems.Add(deleteAllUnFavorite);

                 ApplicationBar.MenuItems.Add(sendToAllInList);
               
            }
            else
            {
                // Normal mode shows only the select button and the send-to-favorites item, which
                // selection mode may have left disabled.
                ApplicationBar.Buttons.Add(select);
                ApplicationBar.MenuItems.Add(sendToAllFavorites);
                sendToAllFavorites.IsEnabled = true;

            }
        }

        private void ItemContent_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

        }

   
   

      /// <summary>
      /// While checkboxes are shown, Back leaves selection mode and cancels the navigation, so a
      /// second Back is needed to leave the page.
      /// </summary>
      protected override void OnBackKeyPress(CancelEventArgs e)
      {
          base.OnBackKeyPress(e);

          if (WPContactList.IsSelectionEnabled)
          {
              //if the controls menu enabled,I close it when press the backkeypress;
              WPContactList.IsSelectionEnabled = false;
              e.Cancel = true;
          }

      }

      //发送消息
      private void SendMessageUsingAPI(string contacts)
      {
          // An empty string means no entry was collected. Any collected entry adds at least ";",
          // so the string is never empty in that case.
          if (contacts != "")
          {
              // Opens the system SMS composer with the recipients filled in and an empty body, and
              // the user sends the message from there.
              SmsComposeTask smsComposeTask = new SmsComposeTask();
              // 收件人手机号码
              smsComposeTask.To = contacts;
              smsComposeTask.Body = "";
              smsComposeTask.Show();
          }
          else 
          {
              MessageBox.Show("没有条目可以发送");
          }
      }
    }
}
