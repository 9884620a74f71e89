/*
 * Builds the contact list in two steps. A fixed sample entry is added at once, then the phone's
 * address book is searched asynchronously and one entry per contact is appended when the search
 * completes. Because the collection is observable, bound views pick up those later additions.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

//导入的数据
using Microsoft.Phone.UserData;

namespace AiQunFa.Data
{
    //通讯录类
    //继承自ObservableCollection类
    public class WPContacts : ObservableCollection<WPContact>
    {
        public WPContacts()
        {
            base.Add(new WPContact("张三", "10000000", "", true, "1"));
            // 新建联系人对象
            Contacts cons = new Contacts();
            // 可见搜索事件 注册方式
            cons.SearchCompleted += new EventHandler<Microsoft.Phone.UserData.ContactsSearchEventArgs>(Contacts_SearchCompleted);
            //异步搜索 filter随便写 无用的
            cons.SearchAsync(String.Empty, Microsoft.Phone.UserData.FilterKind.None, "filter");
        }

        //搜索完成事件
        private void Contacts_SearchCompleted(Object sender, ContactsSearchEventArgs e)
        {
            ObservableCollection<Contact> cons = new ObservableCollection<Contact>(e.Results);

            int i = 0;
            foreach (Contact contact in cons)
            {
                string userName = "";
                string userphone = "";
                bool bfavorite = true;
                // i counts device contacts from 1 and becomes each entry's index string.
                i++;
                userName =contact.DisplayName ;

                 // If a contact has several mobile numbers, the last one found is kept, and other
                 // kinds of number are ignored.
                 foreach (ContactPhoneNumber phonenum in contact.PhoneNumbers)
                {
                    if (phonenum.Kind == Microsoft.Phone.UserData.PhoneNumberKind.Mobile)
                    {
                        userphone = phonenum.PhoneNumber;
                    }
                }

                // Contacts without a mobile number get an empty phone and start as non-favorites,
                // so favorite-only sending skips them.
                if (userphone == "")
                    bfavorite = false;
                base.Add(new WPContact(userName, userphone, DateTime.Now.ToString(),bfavorite,i.ToString ()));
            }


        }
    }
}
