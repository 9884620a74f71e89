/*
 * Holds one list entry: a display name, a phone number, an update-time string, an index string and
 * a favorite flag. Only Favorite raises PropertyChanged, so bound views see later changes to the
 * flag but not to the other properties.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace AiQunFa.Data
{
        public class WPContact : INotifyPropertyChanged
        {

            //名称
            public string UserName { get; set; }
            //电话//联系人
            public string PhoneNumber{ get; set; }
            //修改时间
            public string UpdateTime { get; set; }

            //条目是第几个

            public string WID { get; set; }

             /// <summary>
             /// Backing field for Favorite. It defaults to false, which is the value the
             /// two-argument constructor leaves in place.
             /// </summary>
             private bool _favorite;
            //常用联系人标记
            public bool Favorite 
            { 
                get { return _favorite; }

                set
                {
                _favorite = value;
                NotifyPropertyChanged("Favorite");
                }
            }



            public WPContact(string username,string phonenumber)
            {
                UserName = username;
                PhoneNumber = phonenumber;
                           
            }

            public WPContact(string username, string phonenumber, string updatetime,bool favourite ,string cid)
            {
                UserName = username;
                PhoneNumber = phonenumber;
                // Going through the setter raises PropertyChanged, but no handler can be attached
                // yet while the constructor runs.
                Favorite =favourite;
                UpdateTime  = updatetime ;
                WID=cid ;

            }

            //实现INotifyPropertyChanged 自动标记需要编辑的项目，
     
                  #region INotifyPropertyChanged Members

                  public event PropertyChangedEventHandler PropertyChanged;

                  private void NotifyPropertyChanged(String info)
                  {

                      if (PropertyChanged != null)
                      {
                          PropertyChanged(this, new PropertyChangedEventArgs(info));
                      }
                  }

                  #endregion
        }
}
