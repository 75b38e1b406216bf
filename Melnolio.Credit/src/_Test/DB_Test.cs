/*
 * Test helpers that exercise FormDAO for the 460×72 size. addToDatabase converts the fixed testArr
 * forms to FormItem records and inserts or updates them on a background worker. ViewDatabase reads
 * back the twenty latest records and writes them to the debug output. Neither method waits for its
 * worker, so results show only in the debug output after the background work ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Json;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.IO;
using Melnolio.Credit.Web;
using System.Windows.Threading;
using Melnolio.Credit.Common;
using Melnolio.Credit.Banner;
using Melnolio.Credit.Banner.Model;

namespace Melnolio.Credit._Test
{
    public class DB_Test
    {
        public void addToDatabase()
        {
            BackgroundWorker worker = new BackgroundWorker();
            // The store calls run inside DoWork, off the calling thread; the completion handler
            // only logs its event arguments, whose Error property carries any exception thrown
            // here.
            worker.DoWork += (object obj, DoWorkEventArgs e) =>
            {
                FormItemFactory factory = new FormItemFactory();
                FormDAO dao = new FormDAO(SizeModel.Size_460_X_72);

                foreach (FormVO vo in testArr)
                {
                    FormItem item = factory.Create(vo);
                    dao.InsertOrUpdate(item);
                }
            };

            worker.RunWorkerCompleted += (object obj, RunWorkerCompletedEventArgs e) =>
            {
                Debug.WriteLine(e);
            };
            worker.RunWorkerAsync();
        }

        public void ViewDatabase()
        {
            // Replaces bgWorker on each call; DoWork sets list and the completion handler reads
            // it, and the handler runs only after DoWork has returned.
            bgWorker = new BackgroundWorker();
            bgWorker.DoWork += bgWorker_DoWork;
            bgWorker.RunWorkerCompleted += bgWorker_RunWorkerCompleted;
            bgWorker.RunWorkerAsync();
        }

        void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Debug.WriteLine(list);
        }

        void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Asks the store for the twenty latest forms for this size.
            list = new FormDAO(SizeModel.Size_460_X_72).LoadFormOfLasted(20);

            WebBrowser webBrowser = new WebBrowser();
        }

        BackgroundWorker bgWorker;
        List<FormVO> list;

        /// <summary>
        /// Built when a DB_Test is constructed, so each ExpireTime is one hour after construction,
        /// not after addToDatabase runs. The picture and icon URLs come from the static imageArr,
        /// which is initialized before any instance initializer runs.
        /// </summary>
        FormVO[] testArr = new FormVO[] {
            new DisplayImageVO(){ Id = "1_11",  Name = "test_1", ClickEffect = "http://www.g.cn", ShowType = BannerDisplayEnum.Image , Expire = 600, ExpireTime = DateTime.Now.AddHours(1), PicUrl = imageArr[0] },
            new DisplayIconTextVO(){ Id ="1_13", Name = "test_1", ClickEffect = "http://www.g.cn", ShowType = BannerDisplayEnum.IconText, ExpireTime = DateTime.Now.AddHours(1), Expire =600 , IconUrl = imageArr[1],Title="xxxx",SubTitle="sdedddcdc" },
            new DisplayImageVO(){ Id = "1_123",  Name = "test_1", ClickEffect = "http://www.g.cn", ShowType = BannerDisplayEnum.Image , Expire = 600, ExpireTime = DateTime.Now.AddHours(1), PicUrl = imageArr[2] },
            new DisplayImageVO(){ Id = "1_124",  Name = "test_1", ClickEffect = "http://www.g.cn", ShowType = BannerDisplayEnum.Image , Expire = 600, ExpireTime = DateTime.Now.AddHours(1), PicUrl = imageArr[3] },
            new DisplayImageVO(){ Id = "1_125",  Name = "test_125", ClickEffect = "http://www.g.cn", ShowType = BannerDisplayEnum.Image , Expire = 600, ExpireTime = DateTime.Now.AddHours(1), PicUrl = imageArr[4] },
            new DisplayImageVO(){ Id = "1_126",  Name = "test_6", ClickEffect = "http://www.g.cn", ShowType = BannerDisplayEnum.Image , Expire = 600, ExpireTime = DateTime.Now.AddHours(1), PicUrl = imageArr[5] }
        };

        /// <summary>
        /// Order matters: entries 0, 2, 3, 4 and 5 feed the image forms in testArr by index, and
        /// entry 1 feeds the icon-text form.
        /// </summary>
        public static string[] imageArr = new string[]{
            "http://icons.example/sozai/icon/102-ball/icon_6m_192.png",
            "http://icons.example/sozai/icon/111-ship/icon_2y_192.png",
            "http://pictures.example/pic_lib/s90x120/sample_017s90x120.jpg",
            "http://uploads.example/Png/c101116/sample-245T.png",
            "http://gallery.example/uploads/allimg/c090308/sample-2595W0.jpg",
            "http://iconlib.example/icon/UploadSoftPic/200907/sample.png"};
    }
}
