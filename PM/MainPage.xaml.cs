/*
 * After the user confirms a city, this page downloads air-quality web pages, scrapes numbers out
 * of the HTML and shows the current reading with a band picture and advice text. It also plots
 * point-and-line charts on several canvases. Each HTTP callback runs off the UI thread and hands
 * all parsing and drawing to Dispatcher.BeginInvoke. The US callback leaves TempPmUs, USPMValue
 * and USUpdateTime in fields, which the tile update and the mail and SMS handlers read later, so
 * those handlers depend on that callback having finished first. A separate Weibo SDK flow logs in
 * through oauthControl, stores the tokens on App and opens a send dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using System.IO;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using NetDefine;
using WeiBoService;
using WeiboSdk;
using Melnolio.Credit.Banner;


namespace PM
{
    public partial class MainPage : PhoneApplicationPage
    {
        private SdkCmdBase cmdBase;
        private SdkNetEngine netEngine;
        /// <summary>
        /// Static SDK settings are assigned before InitializeComponent, so they are already set
        /// when the XAML controls, including oauthControl, are built.
        /// </summary>
        public MainPage()
        {
            //初始化新浪微博
            ServiceData.AppKey = "YOUR_APP_KEY";
            ServiceData.AppSecret = "YOUR_APP_SECRET";
            SdkData.RedirectUri = "http://www.weibo.com"; //根据开放平台设置
            // Selects the client OAuth 2.0 flow, which matches the ClientOAuth2_0.LoginBack
            // delegate that PhoneApplicationPage_Loaded hands to oauthControl.
            SdkNetEngine.AuthOption = EumAuth.ClientOAuth2_0;
            InitializeComponent();
            BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(MainPage_BackKeyPress);
            Loaded += new RoutedEventHandler(MainPage_Loaded);
            // Runs after InitializeComponent because the banner is added to GMiDi, which exists
            // only once the XAML is loaded.
            InitAdBanner();
        }
        #region 初始化
        /// <summary>
        /// Runs on every Loaded event, so the network check repeats each time the page loads.
        /// </summary>
        public void MainPage_Loaded(object sender, System.EventArgs e)
        {
            // With no network the page shows a prompt to turn on a connection and log in again,
            // then calls App.Quit, so the city requests are never started offline.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                MessageBox.Show("请打开可用的网络连接，再次登录。");
                App.Quit();
            }
        }
        /// <summary>
        /// The two visibility checks are independent. While the city chooser is up, OK lets the
        /// back press proceed and Cancel keeps the page. While the login overlay is up, both
        /// answers cancel the navigation: Cancel leaves the overlay open, and OK only hides it, so
        /// back never leaves the page from the login screen.
        /// </summary>
        public void MainPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ChoiceG.Visibility == Visibility.Visible)//选择城市界面
            {
                MessageBoxResult result = MessageBox.Show("确定要退出吗", "还没有选择要关注的城市", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.Cancel)
                {
                    // Setting Cancel stops the default back navigation, so the page stays open.
                    e.Cancel = true;
                }        
            }
            if (oauthControl.Visibility == Visibility.Visible)//新浪微博登录界面
            {
                MessageBoxResult result = MessageBox.Show("确定要返回主界面吗", "还没有登录新浪微博", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    // Returns so that nothing else runs for this key press once the user chooses
                    // to stay on the login screen.
                    return;
                }
                else
                {
                    oauthControl.Visibility = Visibility.Collapsed;
                    closeweibo.Visibility = Visibility.Collapsed;
                    // The overlay is already hidden here, but the press is still cancelled so the
                    // page itself does not navigate back.
                    e.Cancel = true;
                }      
            }
        }
        #endregion
        /// <summary>
        /// Completion callback for the request started in the BJChoice branch of Go_click. The
        /// request object travels in AsyncState, and EndGetResponse throws on network or HTTP
        /// errors, which lands in the catch below. The try only wraps the download and the
        /// scheduling. The parsing inside BeginInvoke runs later on the UI thread, outside this
        /// catch.
        /// </summary>
        private void WebResponseCallbackUS(IAsyncResult result)
        {
            try //捕获解析出错异常
            {
                //返回请求
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                //返回响应
                HttpWebResponse webresponse = (HttpWebResponse)request.EndGetResponse(result);
                //输出返回响应流
                StreamReader sr = new StreamReader(webresponse.GetResponseStream());
                //读取返回响应流，输出信息字符串。
                string data = sr.ReadToEnd();
                //关闭读取响应流
                sr.Close();
                //重要，跨域访问操作UI线程
                Dispatcher.BeginInvoke(() =>
                {
                    // The value starts right after the opening tag, so 4 is added for the length
                    // of "<h1>".
                    FirstSite = data.IndexOf("<h1>") + 4;
                    // Three characters cover a value of up to three digits. A shorter value
                    // arrives with its closing tag, e.g. "85<" or "7</", and the Split below keeps
                    // what comes before the "<".
                    TempPmUs = data.Substring(FirstSite, 3);
                    TempPmUs = TempPmUs.Split('<')[0];
                    if (TempPmUs == null)
                    {
                        return;
                    }
                    else
                    {
                        USRECT.Visibility = Visibility.Collapsed;
                        PROGRAUS.Visibility = Visibility.Collapsed;
                        ApplicationBar.IsVisible = true;
                        USNumber.Text = TempPmUs;
                    }
                    // 5 skips the "Last:" label. The next 17 characters are taken as the
                    // update-time text and shown unchanged.
                    FirstSite = data.IndexOf("Last:") + 5;
                    USUpdateTime = data.Substring(FirstSite, 17);
                    USUpdateT.Text = "更新时间：" + USUpdateTime;
                    // Called after USUpdateTime is set because flashTwo_Loaded writes that field
                    // into the live tile's back title.
                    flashTwo_Loaded(TempPmUs);
                    //------24小时均值折线
                    string s = "\\>\\d{2}\\<";
                    // Matches exactly two digits between ">" and "<", for example ">57<". Values
                    // with one or three digits are not matched.
                    Regex r = new Regex(s, RegexOptions.IgnoreCase);
                    Match m = r.Match(data);
                    string str = null;
                    // Holds up to 18 matches. Slots with no match stay 0 and are printed as "0".
                    int[] i16h = new int[18];
                    int n24 = 0;
                    int j24 = 0;
                    for (; m.Success && n24 < 18; m = m.NextMatch(), n24++)
                    {
                        i16h[n24] = Convert.ToInt16(m.ToString().Replace(">", "").Replace("<", ""));
                    }
                    // Prints entries 1 to 17 and skips entry 0. For example, matches 57, 62, 48
                    // give "62  48  " followed by zeros.
                    for (; j24 < 17; j24++)//打印各个时段的值
                    {
                        str = str + i16h[j24 + 1].ToString() + "  ";
                    }
                    timelist.Text = str;
                    timelist30.Text = str;
                    // Matches three whitespace characters followed by two or three digits. Int16
                    // parsing accepts the leading whitespace, so the match is converted without
                    // trimming.
                    s = "[\\s][\\s][\\s]\\d{2,3}";
                    r = new Regex(s, RegexOptions.IgnoreCase);
                    m = r.Match(data);
                    str = null;
                    int i16 = 0;
                    int j16 = 0;
                    int n16 = 0;
                    for (; m.Success && j16 < 17; m = m.NextMatch(), j16++)
                    {
                        i16 = Convert.ToInt16(m.ToString());
                        linech24[j16] = i16;
                        // Points are placed 26 px apart starting at x = 10, so j16 = 3 gives x =
                        // 88. Each value is kept in linech24 so the lines can be drawn after all
                        // points.
                        DrawEllipse(26 * j16 + 10, i16);
                    }
                    // Draws one segment for each pair of neighbouring points, j16 − 1 in all, and
                    // none when fewer than two matched. The +15 x offset is the 10 px start plus
                    // half the 10 px ellipse, which puts each segment end on a point's centre.
                    for (; n16 < j16 - 1; n16++)
                    {
                        DrawLine(26 * n16 + 15, linech24[n16], 26 * (n16 + 1) + 15, linech24[n16 + 1]);
                    }

                    // Eight word characters, a colon, two whitespace characters and two or three
                    // digits. Because the regex scans from the left, a label ending in "ntration"
                    // matches as "ntration:  45", and the Replace below leaves "  45" for parsing.
                    s = "\\w{8}[:]\\s\\s\\d{2,3}";
                    r = new Regex(s, RegexOptions.IgnoreCase);
                    m = r.Match(data);
                    int i30 = 0;
                    int j30 = 0;
                    for (; m.Success && j30 < 17; m = m.NextMatch(), j30++)
                    {
                        i30 = Convert.ToInt16(m.ToString().Replace("ntration:", ""));
                        linech30[j30] = i30;
                        // Same 26 px spacing as the hourly chart, but drawn on CanvasUS30 through
                        // the "Down" helpers.
                        DrawEllipseDown(26 * j30 + 10, i30);
                    }
                    for (n16 = 0; n16 < j30 - 1; n16++)
                    {
                        DrawLineDown(26 * n16 + 15, linech30[n16], 26 * (n16 + 1) + 15, linech30[n16 + 1]);
                    }

                });
           
            }
            catch
            {
                // Network and stream failures show a single slow-network message on the UI thread.
                // The UI is otherwise left as it was.
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("网速不给力哦！");
                });
            }
        }
        /// <summary>
        /// Completion callback for the second BJChoice request. It reads a three-character 24-hour
        /// reading after a label, shows it without leading zeros, builds an update time and picks
        /// the band picture through flashThree_Loaded.
        /// </summary>
        private void WebResponseCallbackCH(IAsyncResult result)
        {
            try //捕获解析出错异常
            {
                //返回请求
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                //返回响应
                HttpWebResponse webresponse = (HttpWebResponse)request.EndGetResponse(result);
                //输出返回响应流
                StreamReader sr = new StreamReader(webresponse.GetResponseStream());
                //读取返回响应流，输出信息字符串。
                string datach = sr.ReadToEnd();
                sr.Close();
                Dispatcher.BeginInvoke(() =>
                {
                    // The label is seven characters long, so +9 starts reading two characters past
                    // its end. A missing label gives -1 + 9 = 8.
                    int site = datach.IndexOf("24小时均值：") + 9;
                    // The range check keeps Substring from throwing. site < 9 can only happen when
                    // IndexOf returned -1.
                    string reading = site < 9 || site + 3 > datach.Length ? null : datach.Substring(site, 3);
                    // A page without the label, or too short after it, has no reading.
                    if (reading == null)
                    {
                        return;
                    }
                    else
                    {
                        CHRECT.Visibility = Visibility.Collapsed;
                        PROGRACH.Visibility = Visibility.Collapsed;
                        // Strips leading zeros from the three-character reading: "085" becomes
                        // "85", "007" becomes "7" and "120" stays "120". "000" fails all three
                        // tests and the else branch shows "0".
                        if (reading.Substring(0, 1) == "0" && reading.Substring(1, 1) != "0")
                        {
                            CHNumber.Text = reading.Substring(1, 2);
                        }
                        else if (reading.Substring(0, 2) == "00" && reading.Substring(2, 1) != "0")
                        {
                            CHNumber.Text = reading.Substring(2, 1);
                        }
                        else if (reading.Substring(0, 1) != "0")
                        {
                            CHNumber.Text = reading;
                        }
                        else
                        {
                            CHNumber.Text = reading.Substring(2, 1);
                        }
                    }
                    //截取更新时间
                    site = datach.IndexOf("<span>") + 14;
                    string times = datach.Substring(site, 5);
                    DateTime dtNow = DateTime.Now;
                    // Year and month come from the phone clock, not from the page. For example,
                    // times "15-09" gives "yyyy-MM-15 09:00" with the current year and month.
                    string yearMonth = dtNow.ToString("yyyy-MM-");
                    CHUpdateT.Text = "更新时间 : " + yearMonth + times.Substring(0, 2) + " " + times.Substring(3, 2) + ":00";
                    // Receives the padded reading, for example "085". Int16 parsing turns it into
                    // 85, so the leading zeros removed for display do not matter here.
                    flashThree_Loaded(reading);
                });
            }
            catch
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("网速不给力哦!");
                });
            }
        }

        /// <summary>
        /// Completion callback for the 30-day request in the BJChoice branch. It plots up to 29
        /// values on CanvasCH30 and writes day numbers under the chart.
        /// </summary>
        private void WebResponseCallbackCH2(IAsyncResult result)
        {
            try
            {
                //返回请求
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                //返回响应
                HttpWebResponse webresponse = (HttpWebResponse)request.EndGetResponse(result);
                //输出返回响应流
                StreamReader sr = new StreamReader(webresponse.GetResponseStream());
                //读取返回响应流，输出信息字符串。
                string datach2 = sr.ReadToEnd();
                sr.Close();
                Dispatcher.BeginInvoke(() =>
                {
                    //读出AQI的值
                    string pattern = "\\s{2}\\d{1,3}";
                    Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                    Match match = regex.Match(datach2);
                    int AQI = 0;
                    int[] aqiValues = new int[29];
                    int aqiCount = 0;
                    int segment = 0;
                    for (; match.Success && aqiCount < 29; match = match.NextMatch(), aqiCount++)
                    {
                        AQI = Convert.ToInt16(match.ToString());
                        aqiValues[aqiCount] = AQI;
                        // Points are 14 px apart starting at x = 5. The point receives the value
                        // plus 5, while the line below receives the raw value.
                        DrawEllipseCH30(14 * aqiCount + 5, AQI + 5);
                    }
                    for (; segment < aqiCount - 1; segment++)
                    {
                        // The +8 x offset (5 + 3) sets where each segment ends relative to the 14
                        // px point spacing. DrawLineDownCH30 adds the 5 px vertical centre offset
                        // itself.
                        DrawLineDownCH30(14 * segment + 8, aqiValues[segment], 14 * (segment + 1) + 8, aqiValues[segment + 1]);
                    }
                    //读出横坐标时间数据
                    pattern = "\\d{4}\\-\\d{2}\\-\\d{2}\\s{2}";
                    regex = new Regex(pattern, RegexOptions.IgnoreCase);
                    match = regex.Match(datach2);
                    int day = 0;
                    int[] days = new int[30];
                    int dayCount = 0;
                    for (; match.Success && dayCount < 30; match = match.NextMatch(), dayCount++)
                    {
                        day = Convert.ToInt16(match.ToString().Substring(8, 2));
                        days[dayCount] = day;
                    }
                    // Shows the days at indexes 28, 25, 20, 15, 10, 5 and 0 from left to right, so
                    // entry 0 appears at the right end. Slots that no match filled print as 0.
                    chtime30.Text = days[28].ToString() + "         " + days[25].ToString() + "         " + days[20].ToString() + "         " + days[15].ToString() + "         " + days[10].ToString() + "         " + days[5].ToString() + "         " + days[0].ToString();
                });
            }
            catch
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("网速不给力哦!");
                });
            }
        }
        #region 图片切换

        /// <summary>
        /// FirstSite is a scratch position for the US parse. USPMValue and CHPMValue hold the
        /// numbers last passed to flashTwo_Loaded and flashThree_Loaded. The mail and SMS handlers
        /// read USPMValue to pick their advice text.
        /// </summary>
        int FirstSite, USPMValue, CHPMValue;
        /// <summary>
        /// TempPmUs is the US reading as text and goes into mail and SMS bodies. USUpdateTime is
        /// the 17-character time text and becomes the live tile's back title.
        /// </summary>
        string USUpdateTime,TempPmUs;

        //***********切换图片
        public void flashTwo_Loaded(string TempNumber)
        {
            // Int16 parsing throws FormatException when the text is not a number. The bands are
            // 0–50, 51–100, 101–150, 151–200, 201–300 and 301–599. Each band sets a picture, a
            // mouth image, advice text and the primary live tile. A value outside every band
            // changes only the title. For example, "85" falls in the second band: img2 with
            // mouth1.
            USPMValue = Convert.ToInt16(TempNumber);
            TitleTwo.Text = "空气污染指数（美使馆）";
            if (USPMValue >= 0 && USPMValue <= 50)//flash image1----------->图片
            {
                flashTwo.Source = new BitmapImage(new Uri("/DgreeImg/img1.jpg", UriKind.RelativeOrAbsolute));
                MouthTwo.Source = new BitmapImage(new Uri("/DgreeImg/mouth1.png", UriKind.RelativeOrAbsolute));
                USAdviseT.Text = "空气质量\n很好";
                // ActiveTiles.First() is the app's primary tile. Its back shows the reading and
                // advice over the same picture, with USUpdateTime as the back title.
                var shellTile1 = ShellTile.ActiveTiles.First();
                StandardTileData tileData1 = new StandardTileData
                {
                    Title = "城市空气质量",
                    BackContent = TempNumber + "\r\n空气质量\n很好",
                    BackBackgroundImage = new Uri("/DgreeImg/img1.jpg", UriKind.Relative),
                    BackTitle = USUpdateTime
                };
                shellTile1.Update(tileData1);
            }
            else if (USPMValue >= 51 && USPMValue <= 100)//flash image2
            {
                flashTwo.Source = new BitmapImage(new Uri("/DgreeImg/img2.jpg", UriKind.RelativeOrAbsolute));
                MouthTwo.Source = new BitmapImage(new Uri("/DgreeImg/mouth1.png", UriKind.RelativeOrAbsolute));
                USAdviseT.Text = "空气质量\n良好";
                var shellTile2 = ShellTile.ActiveTiles.First();
                StandardTileData tileData2 = new StandardTileData
                {
                    Title = "城市空气质量",
                    BackContent = TempNumber + "\r\n空气质量\n良好",
                    BackBackgroundImage = new Uri("/DgreeImg/img2.jpg", UriKind.Relative),
                    BackTitle = USUpdateTime
                };
                shellTile2.Update(tileData2);
            }
            else if (USPMValue >= 101 && USPMValue <= 150)//flash image3
            {
                flashTwo.Source = new BitmapImage(new Uri("/DgreeImg/img3.jpg", UriKind.RelativeOrAbsolute));
                MouthTwo.Source = new BitmapImage(new Uri("/DgreeImg/mouth2.png", UriKind.RelativeOrAbsolute));
                USAdviseT.Text = "空气质量\n一般";
                var shellTile3 = ShellTile.ActiveTiles.First();
                StandardTileData tileData3 = new StandardTileData
                {
                    Title = "城市空气质量",
                    BackContent = TempNumber + "\r\n空气质量\n一般",
                    BackBackgroundImage = new Uri("/DgreeImg/img3.jpg", UriKind.Relative),
                    BackTitle = USUpdateTime
                };
                shellTile3.Update(tileData3);
            }
            else if (USPMValue >= 151 && USPMValue <= 200)//flash image4
            {
                flashTwo.Source = new BitmapImage(new Uri("/DgreeImg/img4.jpg", UriKind.RelativeOrAbsolute));
                MouthTwo.Source = new BitmapImage(new Uri("/DgreeImg/mouth2.png", UriKind.RelativeOrAbsolute));
                USAdviseT.Text = "不适宜在外\n时间过长";
                var shellTile4 = ShellTile.ActiveTiles.First();
                StandardTileData tileData4 = new StandardTileData
                {
                    Title = "城市空气质量",
                    BackContent = TempNumber + "\r\n不适宜在外\n时间过长",
                    BackBackgroundImage = new Uri("/DgreeImg/img4.jpg", UriKind.Relative),
                    BackTitle = USUpdateTime
                };
                shellTile4.Update(tileData4);
            }
            else if (USPMValue >= 201 && USPMValue <= 300)//flash image5
            {
                flashTwo.Source = new BitmapImage(new Uri("/DgreeImg/img5.jpg", UriKind.RelativeOrAbsolute));
                MouthTwo.Source = new BitmapImage(new Uri("/DgreeImg/mouth2.png", UriKind.RelativeOrAbsolute));
                USAdviseT.Text = "建议不要\n外出活动";
                var shellTile5 = ShellTile.ActiveTiles.First();
                StandardTileData tileData5 = new StandardTileData
                {
                    Title = "城市空气质量",
                    BackContent = TempNumber + "\r\n建议不要\n外出活动",
                    BackBackgroundImage = new Uri("/DgreeImg/img5.jpg", UriKind.Relative),
                    BackTitle = USUpdateTime
                };
                shellTile5.Update(tileData5);
            }
            else if (USPMValue >= 301 && USPMValue < 600)//flash image6
            {
                flashTwo.Source = new BitmapImage(new Uri("/DgreeImg/img6.jpg", UriKind.RelativeOrAbsolute));
                MouthTwo.Source = new BitmapImage(new Uri("/DgreeImg/mouth2.png", UriKind.RelativeOrAbsolute));
                USAdviseT.Text = "请带上\n口罩";
                var shellTile6 = ShellTile.ActiveTiles.First();
                StandardTileData tileData6 = new StandardTileData
                {
                    Title = "城市空气质量",
                    BackContent = TempNumber + "\r\n请带上\n口罩",
                    BackBackgroundImage = new Uri("/DgreeImg/img6.jpg", UriKind.Relative),
                    BackTitle = USUpdateTime
                };
                shellTile6.Update(tileData6);
            }            
        }
        public void flashThree_Loaded(string TempNumber)
        {
            // Uses the same bands and pictures as flashTwo_Loaded. The last band here has no upper
            // limit, and no tile is updated, so the live tile only ever reflects the US reading.
            CHPMValue = Convert.ToInt16(TempNumber);
            TitleThree.Text = "空气污染指数（环保部）";
            if (CHPMValue >= 0 && CHPMValue <= 50)
            {
                flashThree.Source = new BitmapImage(new Uri("/DgreeImg/img1.jpg", UriKind.RelativeOrAbsolute));
                MouthThree.Source = new BitmapImage(new Uri("/DgreeImg/mouth1.png", UriKind.RelativeOrAbsolute));
                CHAdviseT.Text = "空气质量\n很好";
            }
            else if (CHPMValue >= 51 && CHPMValue <= 100)
            {
                flashThree.Source = new BitmapImage(new Uri("/DgreeImg/img2.jpg", UriKind.RelativeOrAbsolute));
                MouthThree.Source = new BitmapImage(new Uri("/DgreeImg/mouth1.png", UriKind.RelativeOrAbsolute));
                CHAdviseT.Text = "空气质量\n良好";
            }
            else if (CHPMValue >= 101 && CHPMValue <= 150)
            {
                flashThree.Source = new BitmapImage(new Uri("/DgreeImg/img3.jpg", UriKind.RelativeOrAbsolute));
                MouthThree.Source = new BitmapImage(new Uri("/DgreeImg/mouth2.png", UriKind.RelativeOrAbsolute));
                CHAdviseT.Text = "空气质量\n一般";
            }
            else if (CHPMValue >= 151 && CHPMValue <= 200)
            {
                flashThree.Source = new BitmapImage(new Uri("/DgreeImg/img4.jpg", UriKind.RelativeOrAbsolute));
                MouthThree.Source = new BitmapImage(new Uri("/DgreeImg/mouth2.png", UriKind.RelativeOrAbsolute));
                CHAdviseT.Text = "不适宜在外\n时间过长";
            }
            else if (CHPMValue >= 201 && CHPMValue <= 300)
            {
                flashThree.Source = new BitmapImage(new Uri("/DgreeImg/img5.jpg", UriKind.RelativeOrAbsolute));
                MouthThree.Source = new BitmapImage(new Uri("/DgreeImg/mouth2.png", UriKind.RelativeOrAbsolute));
                CHAdviseT.Text = "建议不要\n外出活动";
            }
            else if (CHPMValue >= 301)
            {
                flashThree.Source = new BitmapImage(new Uri("/DgreeImg/img6.jpg", UriKind.RelativeOrAbsolute));
                MouthThree.Source = new BitmapImage(new Uri("/DgreeImg/mouth2.png", UriKind.RelativeOrAbsolute));
                CHAdviseT.Text = "请带上\n口罩";
            }
        }

        #endregion
        #region 菜单栏操作
        //关于
        private void about_click(object sender, EventArgs e)
        {
            // Navigates within the app to the About page.
            NavigationService.Navigate(new Uri("/About.xaml", UriKind.RelativeOrAbsolute));
        }
        //邮件
        private void mail_click(object sender, EventArgs e)
        {
            // The band is chosen from USPMValue and the body quotes TempPmUs. The first band
            // starts above 0, so before any US reading arrives, while USPMValue is still 0, no
            // band matches and no compose screen opens. The empty To field leaves the recipient
            // for the user to fill in.
            EmailComposeTask emailcomposeTask = new EmailComposeTask();
            if (USPMValue > 0 && USPMValue <= 50)
            {
                emailcomposeTask.To = "";
                emailcomposeTask.Subject = "PM2.5";
                emailcomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。空气质量很好。";
                emailcomposeTask.Show();
            }
            else if (USPMValue >= 51 && USPMValue <= 100)
            {
                emailcomposeTask.To = "";
                emailcomposeTask.Subject = "PM2.5";
                emailcomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。空气质量良好。";
                emailcomposeTask.Show();
            }
            else if (USPMValue >= 101 && USPMValue <= 150)
            {
                emailcomposeTask.To = "";
                emailcomposeTask.Subject = "PM2.5";
                emailcomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。空气质量一般。";
                emailcomposeTask.Show();
            }
            else if (USPMValue >= 151 && USPMValue <= 200)
            {
                emailcomposeTask.To = "";
                emailcomposeTask.Subject = "PM2.5";
                emailcomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。不适宜在外时间过长。";
                emailcomposeTask.Show();
            }
            else if (USPMValue >= 201 && USPMValue <= 300)
            {
                emailcomposeTask.To = "";
                emailcomposeTask.Subject = "PM2.5";
                emailcomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。建议不要外出活动。";
                emailcomposeTask.Show();
            }
            else if (USPMValue >= 301)
            {
                emailcomposeTask.To = "";
                emailcomposeTask.Subject = "PM2.5";
                emailcomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。请带上口罩。";
                emailcomposeTask.Show();
            }
        }
        //短信
        private void msg_click(object sender, EventArgs e)
        {
            // Uses the same band selection and message text as the mail handler. A value of 0
            // likewise opens nothing.
            SmsComposeTask smscomposeTask = new SmsComposeTask();
            if (USPMValue > 0 && USPMValue <= 50)
            {
                smscomposeTask.To = "";
                smscomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。空气质量很好。";
                smscomposeTask.Show();
            }
            else if (USPMValue >= 51 && USPMValue <= 100)
            {
                smscomposeTask.To = "";
                smscomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。空气质量良好。";
                smscomposeTask.Show();
            }
            else if (USPMValue >= 101 && USPMValue <= 150)
            {
                smscomposeTask.To = "";
                smscomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。空气质量一般。";
                smscomposeTask.Show();
            }
            else if (USPMValue >= 151 && USPMValue <= 200)
            {
                smscomposeTask.To = "";
                smscomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。不适宜在外时间过长。";
                smscomposeTask.Show();
            }
            else if (USPMValue >= 201 && USPMValue <= 300)
            {
                smscomposeTask.To = "";
                smscomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。建议不要外出活动。";
                smscomposeTask.Show();
            }
            else if (USPMValue >= 301)
            {
                smscomposeTask.To = "";
                smscomposeTask.Body = "今天的可吸入颗粒物浓度为：" + TempPmUs + "。请带上口罩。";
                smscomposeTask.Show();
            }
        }


        /// <summary>
        /// Buffers for the US hourly and 30-day charts. They keep each plotted value so
        /// neighbouring points can be joined. The loops fill at most 17 of the 19 slots.
        /// </summary>
        int[] linech24 = new int[19];
        int[] linech30 = new int[19];
        /// <summary>
        /// Maps 0–150 onto 168 px, with 0 at top 170. Integer division applies: y = 75 gives 170 −
        /// 168·75/150 = 86.
        /// </summary>
        public void DrawEllipseCH(int x, int y)
        {
            y = Convert.ToInt32(170 - 168 * y / 150);
            Ellipse ellipse = new Ellipse() { Width = 10, Height = 10, Stroke = Resources["PhoneAccentBrush"] as Brush, StrokeThickness = 5 };
            Canvas.SetLeft(ellipse, x);
            Canvas.SetTop(ellipse, y);
            CanvasCH.Children.Add(ellipse);
        }
        /// <summary>
        /// Maps 0–500 onto 168 px, with 0 at top 160. For example, y = 100 gives 160 − 16800/500 =
        /// 160 − 33 = 127 after integer division.
        /// </summary>
        public void DrawEllipseCH30(int x, int y)
        {
            y = Convert.ToInt32(160 - 168 * y / 500);
            Ellipse ellipse = new Ellipse() { Width = 10, Height = 10, Stroke = Resources["PhoneAccentBrush"] as Brush, StrokeThickness = 5 };
            Canvas.SetLeft(ellipse, x);
            Canvas.SetTop(ellipse, y);
            CanvasCH30.Children.Add(ellipse);
        }
        /// <summary>
        /// Uses the same 0–500 scale as DrawEllipseCH30 but draws on CanvasUS for the hourly
        /// series.
        /// </summary>
        public void DrawEllipse(int x, int y)
        {
            y = Convert.ToInt32(160 - 168 * y / 500);
            Ellipse ellipse = new Ellipse() { Width = 10, Height = 10, Stroke = Resources["PhoneAccentBrush"] as Brush, StrokeThickness = 5 };
            Canvas.SetLeft(ellipse, x);
            Canvas.SetTop(ellipse, y);
            CanvasUS.Children.Add(ellipse);
        }
        /// <summary>
        /// Uses the same 0–500 scale and draws on CanvasUS30 for the 30-day US series.
        /// </summary>
        public void DrawEllipseDown(int x, int y)
        {
            y = Convert.ToInt32(160 - 168 * y / 500);
            Ellipse ellipse = new Ellipse() { Width = 10, Height = 10, Stroke = Resources["PhoneAccentBrush"] as Brush, StrokeThickness = 5 };
            Canvas.SetLeft(ellipse, x);
            Canvas.SetTop(ellipse, y);
            CanvasUS30.Children.Add(ellipse);
        }

        public void DrawLine(int Xs, int Ys, int Xe, int Ye)
        {
            Ys = Convert.ToInt32(160 - 168 * Ys / 500);
            Ye = Convert.ToInt32(160 - 168 * Ye / 500);
            // The +5 moves both ends down by half the 10 px ellipse, so lines meet point centres
            // computed with the same scale.
            Line line = new Line() { X1 = Xs, Y1 = Ys + 5, X2 = Xe, Y2 = Ye + 5, Stroke = Resources["PhoneAccentBrush"] as Brush, StrokeThickness = 1 };
            CanvasUS.Children.Add(line);
        }
        public void DrawLineDown(int Xs, int Ys, int Xe, int Ye)
        {
            Ys = Convert.ToInt32(160 - 168 * Ys / 500);
            Ye = Convert.ToInt32(160 - 168 * Ye / 500);
            Line line = new Line() { X1 = Xs, Y1 = Ys + 5, X2 = Xe, Y2 = Ye + 5, Stroke = Resources["PhoneAccentBrush"] as Brush, StrokeThickness = 1 };
            CanvasUS30.Children.Add(line);
        }
        /// <summary>
        /// 175 is DrawEllipseCH's top of 170 plus the 5 px centre offset, so lines and points of
        /// the yearly chart line up.
        /// </summary>
        public void DrawLineCH24(int Xs, int Ys, int Xe, int Ye)
        {
            Ys = 175 - 168 * Ys / 150;
            Ye = 175 - 168 * Ye / 150;
            Line line = new Line() { X1 = Xs, Y1 = Ys, X2 = Xe, Y2 = Ye, Stroke = Resources["PhoneAccentBrush"] as Brush, StrokeThickness = 1 };
            CanvasCH.Children.Add(line);
        }
        public void DrawLineDownCH30(int Xs, int Ys, int Xe, int Ye)
        {
            // 165 is the 160 base plus the 5 px centre offset, built into the formula instead of
            // added afterwards.
            Ys = 165 - 168 * Ys / 500;
            Ye = 165 - 168 * Ye / 500;
            Line line = new Line() { X1 = Xs, Y1 = Ys, X2 = Xe, Y2 = Ye, Stroke = Resources["PhoneAccentBrush"] as Brush, StrokeThickness = 1 };
            CanvasCH30.Children.Add(line);
        }
        //截图
        private void Screen_click(object sender, EventArgs e)
        {
            // indicator is hidden before rendering so it is not drawn into the capture.
            indicator.IsVisible = false;
            // The capture is a fixed 480×800 and renders the whole RootVisual, not just this
            // page's content area.
            WriteableBitmap wb = new WriteableBitmap(480, 800);//创建可写图片对象
            wb.Render(Application.Current.RootVisual, null);//渲染图片
            wb.Invalidate();//图片数据更新
            MemoryStream ms = new MemoryStream();//创建内存流对象
            wb.SaveJpeg(ms, wb.PixelWidth, wb.PixelHeight, 0, 80);//将位图wb使用JPEG编码并保存到流ms
            // Rewinds the stream after SaveJpeg so SavePicture reads the JPEG from its first byte.
            ms.Seek(0, SeekOrigin.Begin);//将当前位置设置为数据流的开始
            MediaLibrary library = new MediaLibrary();//创建多媒体库对象
            // The name uses hh, a 12-hour clock, so captures taken twelve hours apart within one
            // day get the same time part.
            string picName = "北京空气质量-" + DateTime.Now.ToString("yyyy-MM-dd_hh:mm:ss");//截图文件名
            library.SavePicture(picName, ms);//保存图片
            ms.Close();//关闭内存流
            MessageBox.Show("截图成功，已为您保存到手机中！");//弹出提示信息框
        }
        #endregion
        #region 新浪微博
        private void weibo_click(object sender, EventArgs e)
        {
            // Shows the login overlay and its close button together. The back key handler and
            // closeweibo_click hide them together again.
            closeweibo.Visibility = Visibility.Visible;
            oauthControl.Visibility = Visibility.Visible;
        }

        private void closeweibo_click(object sender, RoutedEventArgs e)
        {
            closeweibo.Visibility = Visibility.Collapsed;
            oauthControl.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Binds both IsVisible and IsIndeterminate of the tray indicator to
        /// ProgressIndicatorIsVisible, so setting that one property turns the indicator and its
        /// animation on and off. It also hands the login-result and browser-event callbacks to
        /// oauthControl.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            //初始化显示微博浏览器的聚光灯
            SystemTray.ProgressIndicator = new ProgressIndicator();
            SystemTray.ProgressIndicator.Text = "数据传输中";
            Binding binding = new Binding("ProgressIndicatorIsVisible");
            binding.Source = this;
            BindingOperations.SetBinding(SystemTray.ProgressIndicator, ProgressIndicator.IsVisibleProperty, binding);
            BindingOperations.SetBinding(SystemTray.ProgressIndicator, ProgressIndicator.IsIndeterminateProperty, binding);

            //初始化微博登录界面
            this.oauthControl.OAuthBack = new ClientOAuth2_0.LoginBack(loginBack);
            this.oauthControl.OAuthBrowserNavigating = new EventHandler(oauthBrowserNavigating);
            this.oauthControl.OAuthBrowserNavigated = new EventHandler(oauthBrowserNavigated);
            this.oauthControl.OAuthBrowserCancelled = new EventHandler(oauthBrowserCancelled);
        }
        //登录结果回调函数
        private void loginBack(SdkErrCode errCode, string JsonResponse)
        {
            // On success the JSON response is parsed and each token is stored on App only when its
            // key is present, so a missing key leaves the earlier App value unchanged. Failures
            // other than LoginFailure are ignored.
            if (errCode == SdkErrCode.Success)//登录成功
            {
                var jo = Newtonsoft.Json.Linq.JObject.Parse(JsonResponse);

                var access_token = jo["access_token"];
                if (access_token != null)
                {
                    App.AccessToken = access_token.ToString();
                }
                var refresh_token = jo["refresh_token"];
                if (refresh_token != null)
                {
                    App.RefleshToken = refresh_token.ToString();
                }

                // UI work is posted to the UI thread through Deployment.Current.Dispatcher. The
                // overlay is hidden and the page navigates to MainPage.xaml again before the send
                // dialog opens with the stored token.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.ProgressIndicatorIsVisible = false;
                    this.closeweibo.Visibility = Visibility.Collapsed;
                    this.oauthControl.Visibility = Visibility.Collapsed;
                    this.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.RelativeOrAbsolute));
                    //登录成功后转到发送微博界面
                    SdkSend sdkSend = new SdkSend();
                    sdkSend.AccessToken = App.AccessToken;
                    // SendCompleted reports the outcome of the post.
                    sdkSend.Completed += SendCompleted;
                    sdkSend.Show();
                });
            }
            else if (errCode == SdkErrCode.LoginFailure)
            {
                // Only LoginFailure gets a message, which asks the user to check the network.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("检查一下网络！");
                });
            }
        }
        /// <summary>
        /// The three browser callbacks drive the tray indicator through the bound property: it
        /// turns on while a page loads and off when loading finishes or is cancelled.
        /// </summary>
        private void oauthBrowserCancelled(object sender, EventArgs e)
        {
            this.ProgressIndicatorIsVisible = false;
        }
        private void oauthBrowserNavigating(object sender, EventArgs e)
        {
            this.ProgressIndicatorIsVisible = true;
        }
        private void oauthBrowserNavigated(object sender, EventArgs e)
        {
            this.ProgressIndicatorIsVisible = false;
        }
        /// <summary>
        /// No extra work is done on arrival beyond the base behaviour.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }
        /// <summary>
        /// Dependency-property wrapper, set as a whole by RefreshTimeline. It starts as null until
        /// a timeline has loaded.
        /// </summary>
        public ObservableCollection<StatusItem> FriendTimelineList
        {
            get
            {
                return (ObservableCollection<StatusItem>)GetValue(FriendTimelineListProperty);
            }
            set
            {
                SetValue(FriendTimelineListProperty, value);
            }
        }
        public static readonly DependencyProperty FriendTimelineListProperty =
            DependencyProperty.Register("FriendTimelineList", typeof(ObservableCollection<StatusItem>), typeof(MainPage), new PropertyMetadata(null));

        /// <summary>
        /// Source of the tray indicator binding set up in PhoneApplicationPage_Loaded. Default
        /// false.
        /// </summary>
        public bool ProgressIndicatorIsVisible
        {
            get
            {
                return (bool)GetValue(ProgressIndicatorIsVisibleProperty);
            }
            set
            {
                SetValue(ProgressIndicatorIsVisibleProperty, value);
            }
        }

        public static readonly DependencyProperty ProgressIndicatorIsVisibleProperty =
            DependencyProperty.Register("ProgressIndicatorIsVisible", typeof(bool), typeof(MainPage), new PropertyMetadata(false));
        //刷新timeline
        private void RefreshTimeline()
        {
            // Asks for 20 friend-timeline statuses with the stored token. The callback first
            // clears the indicator, whatever the outcome.
            this.ProgressIndicatorIsVisible = true;

            netEngine = new SdkNetEngine();
            cmdBase = new cmdFrendTimeLine()
            {
                acessToken = App.AccessToken,
                count = "20"
            };
            netEngine.RequestCmd(SdkRequestType.cmd, cmdBase, (requestType, response) =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    this.ProgressIndicatorIsVisible = false;
                });
                if (response.errCode == SdkErrCode.Success)
                {
                    // Each "status" element and its "user" child become one StatusItem. The query
                    // is lazy, so it runs when the ObservableCollection constructor enumerates it
                    // on the UI thread.
                    var xml = XElement.Parse(response.content);
                    var statusCollection = from statusElement in xml.Descendants("status").Cast<XElement>()
                                           select new StatusItem(statusElement, statusElement.Element("user"));
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        this.FriendTimelineList = new ObservableCollection<StatusItem>(statusCollection);
                    });
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // Shows the raw response content with the error code as the caption.
                        MessageBox.Show(response.content, response.errCode.ToString(), MessageBoxButton.OK);
                    });
                }
            });
        }
        //以上为刷新timeline代码部分
        //发送微博代码部分
        private void SendCompleted(object sender, WeiboSdk.SendCompletedEventArgs e)
        {
            // A successful post shows a short confirmation. A failed one shows the SDK's response
            // text with the error code as the caption.
            if (e.IsSendSuccess)
            {
                //发送微博成功
                MessageBox.Show("发送成功");
            }
            else
            {
                //发送出错
                MessageBox.Show(e.Response, e.ErrorCode.ToString(), MessageBoxButton.OK);
            }
        }
        #endregion
        #region 确定城市
        /// <summary>
        /// One city must be checked, otherwise the method returns after a prompt. Only the BJChoice
        /// branch enables CityPivot and starts all three requests. The SHChoice and GZChoice
        /// branches disable the pivot and fetch only the 30-day page. Every branch draws the yearly
        /// chart from fixed in-code values.
        /// </summary>
        private void Go_click(object sender, RoutedEventArgs e)
        {
            if (BJChoice.IsChecked == false &&
                SHChoice.IsChecked == false &&
                GZChoice.IsChecked == false)
            {
                MessageBox.Show("请选择一个您感兴趣的城市");
                return;
            }
            if (BJChoice.IsChecked.GetValueOrDefault() == true)//bj
            {
                ChoiceG.Visibility = Visibility.Collapsed;
                PROGRAUS.Visibility = Visibility.Visible;
                PROGRACH.Visibility = Visibility.Visible;
                // PROGRAUS and PROGRACH stay visible until the matching callbacks collapse them.
                CityPivot.IsEnabled = true;
                //美使馆
                HttpWebRequest requestbj = (HttpWebRequest)WebRequest.Create(new Uri("http://bjair.info/m/beijing/mobile"));
                // Each request is passed as its own AsyncState so the callback can call
                // EndGetResponse on it.
                requestbj.BeginGetResponse(new AsyncCallback(WebResponseCallbackUS), requestbj);
                //环保部
                HttpWebRequest requestCH = (HttpWebRequest)WebRequest.Create(new Uri("http://wap.mybj.gov.cn/wap/Pm25Action/pm25Show.action?"));
                requestCH.BeginGetResponse(new AsyncCallback(WebResponseCallbackCH), requestCH);

                HttpWebRequest request30 = (HttpWebRequest)WebRequest.Create(new Uri("http://datacenter.mep.gov.cn/report/air_daily/report_30days_city.jsp?city=%B1%B1%BE%A9"));
                request30.BeginGetResponse(new AsyncCallback(WebResponseCallbackCH2), request30);
                // Thirteen yearly points, 34 px apart: the last is at 34*12+5 = 413, inside the
                // 450-px axis.
                int[] ch24 = new int[13];
                ch24[0] = 14;
                ch24[1] = 12;
                ch24[2] = 22;
                ch24[3] = 27;
                ch24[4] = 33;
                ch24[5] = 36;
                ch24[6] = 26;
                ch24[7] = 32;
                ch24[8] = 62;
                ch24[9] = 37;
                ch24[10] = 53;
                ch24[11] = 76;
                ch24[12] = 16;
                chtime24.Text = "2000   2002   2004   2006   2008   2010   2012";
                for (int b13 = 0; b13 < 13; b13++)
                {
                    // Points are 34 px apart starting at x = 5. The lines start at +8 to meet
                    // them, and DrawLineCH24 adds the vertical centre offset.
                    DrawEllipseCH(34 * b13 + 5, ch24[b13]);
                }
                for (int m13 = 0; m13 < 12; m13++)
                {
                    DrawLineCH24(34 * m13 + 8, ch24[m13], 34 * (m13 + 1) + 8, ch24[m13 + 1]);
                }
            }
            else if (SHChoice.IsChecked.GetValueOrDefault() == true)//sh
            {
                ChoiceG.Visibility = Visibility.Collapsed;
                // The pivot is disabled for this city, which has only the 30-day source.
                CityPivot.IsEnabled = false;
                PROGRACH.Visibility = Visibility.Visible;
                HttpWebRequest request30 = (HttpWebRequest)WebRequest.Create(new Uri("http://datacenter.mep.gov.cn/report/air_daily/report_30days_city.jsp?city=%c9%cf%ba%a3"));
                // WebResponseCallbackSH also fills the current reading and update time from the
                // 30-day data, because this city has no separate current source.
                request30.BeginGetResponse(new AsyncCallback(WebResponseCallbackSH), request30);
                int[] sh24 = new int[13];
                sh24[0] = 33;
                sh24[1] = 73;
                sh24[2] = 73;
                sh24[3] = 60;
                sh24[4] = 56;
                sh24[5] = 76;
                sh24[6] = 95;
                sh24[7] = 92;
                sh24[8] = 101;
                sh24[9] = 106;
                sh24[10] = 138;
                sh24[11] = 133;
                sh24[12] = 29;
                chtime24.Text = "2000   2002   2004   2006   2008   2010   2012";
                for (int b13 = 0; b13 < 13; b13++)
                {
                    DrawEllipseCH(34 * b13 + 5, sh24[b13]);
                }
                for (int m13 = 0; m13 < 12; m13++)
                {
                    DrawLineCH24(34 * m13 + 8, sh24[m13], 34 * (m13 + 1) + 8, sh24[m13 + 1]);
                }
            }
            else if (GZChoice.IsChecked.GetValueOrDefault() == true)//gz
            {
                ChoiceG.Visibility = Visibility.Collapsed;
                CityPivot.IsEnabled = false;
                PROGRACH.Visibility = Visibility.Visible;
                HttpWebRequest request30 = (HttpWebRequest)WebRequest.Create(new Uri("http://datacenter.mep.gov.cn/report/air_daily/report_30days_city.jsp?city=%b9%e3%d6%dd"));
                // Goes to WebResponseCallbackGZ, which fills the current reading from the 30-day
                // data like the SHChoice path.
                request30.BeginGetResponse(new AsyncCallback(WebResponseCallbackGZ), request30);
                int[] gz24 = new int[13];
                gz24[0] = 47;
                gz24[1] = 92;
                gz24[2] = 75;
                gz24[3] = 61;
                gz24[4] = 38;
                gz24[5] = 77;
                gz24[6] = 114;
                gz24[7] = 92;
                gz24[8] = 119;
                gz24[9] = 126;
                gz24[10] = 112;
                gz24[11] = 124;
                gz24[12] = 28;
                chtime24.Text = "2000   2002   2004   2006   2008   2010   2012";
                for (int b13 = 0; b13 < 13; b13++)
                {
                    DrawEllipseCH(34 * b13 + 5, gz24[b13]);
                }
                for (int m13 = 0; m13 < 12; m13++)
                {
                    DrawLineCH24(34 * m13 + 8, gz24[m13], 34 * (m13 + 1) + 8, gz24[m13 + 1]);
                }
            }

        }
        /// <summary>
        /// Parses the 30-day page like WebResponseCallbackCH2. It also takes the first value as the
        /// current reading and stamps the current hour as the update time. It then collapses the
        /// loading panels, reveals the app bar and makes sure pivot item 0 is shown.
        /// </summary>
        private void WebResponseCallbackSH(IAsyncResult result)
        {
            try //捕获解析出错异常
            {
                //返回请求
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                //返回响应
                HttpWebResponse webresponse = (HttpWebResponse)request.EndGetResponse(result);
                //输出返回响应流
                StreamReader sr = new StreamReader(webresponse.GetResponseStream());
                //读取返回响应流，输出信息字符串。
                string datach2 = sr.ReadToEnd();
                sr.Close();
                Dispatcher.BeginInvoke(() =>
                {
                    //读出AQI的值
                    string pattern = "\\s{2}\\d{1,3}";
                    Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                    Match match = regex.Match(datach2);
                    int AQI = 0;
                    int[] aqiValues = new int[29];
                    int aqiCount = 0;
                    int segment = 0;
                    for (; match.Success && aqiCount < 29; match = match.NextMatch(), aqiCount++)
                    {
                        AQI = Convert.ToInt16(match.ToString());
                        aqiValues[aqiCount] = AQI;
                        DrawEllipseCH30(14 * aqiCount + 5, AQI + 5);
                    }
                    // aqiValues[0] is 0 when nothing matched, which shows the "很好" band.
                    flashThree_Loaded(aqiValues[0].ToString());
                    CHNumber.Text = aqiValues[0].ToString();
                    // The time comes from the phone clock, rounded down to the hour, because this
                    // path takes no time from the page.
                    CHUpdateT.Text = DateTime.Now.ToString("yyyy-MM-dd HH:00");

                    for (; segment < aqiCount - 1; segment++)
                    {
                        DrawLineDownCH30(14 * segment + 8, aqiValues[segment], 14 * (segment + 1) + 8, aqiValues[segment + 1]);
                    }
                    //读出横坐标时间数据
                    pattern = "\\d{4}\\-\\d{2}\\-\\d{2}\\s{2}";
                    regex = new Regex(pattern, RegexOptions.IgnoreCase);
                    match = regex.Match(datach2);
                    int day = 0;
                    int[] days = new int[30];
                    int dayCount = 0;
                    for (; match.Success && dayCount < 30; match = match.NextMatch(), dayCount++)
                    {
                        day = Convert.ToInt16(match.ToString().Substring(8, 2));
                        days[dayCount] = day;
                    }
                    PROGRACH.Visibility = Visibility.Collapsed;
                    CHRECT.Visibility = Visibility.Collapsed;
                    USRECT.Visibility = Visibility.Collapsed;
                    // Moves the pivot back to item 0 if item 1 is selected.
                    if (CityPivot.SelectedIndex == 1)
                    {
                        CityPivot.SelectedIndex = 0;
                    }
                    ApplicationBar.IsVisible = true;
                    chtime30.Text = days[28].ToString() + "         " + days[25].ToString() + "         " + days[20].ToString() + "         " + days[15].ToString() + "         " + days[10].ToString() + "         " + days[5].ToString() + "         " + days[0].ToString();
                });
            }
            catch
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("网速不给力哦!");
                });
            }
        }
        /// <summary>
        /// Same steps as WebResponseCallbackSH, except that it never changes the pivot selection.
        /// </summary>
        private void WebResponseCallbackGZ(IAsyncResult result)
        {
            try //捕获解析出错异常
            {
                //返回请求
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                //返回响应
                HttpWebResponse webresponse = (HttpWebResponse)request.EndGetResponse(result);
                //输出返回响应流
                StreamReader sr = new StreamReader(webresponse.GetResponseStream());
                //读取返回响应流，输出信息字符串。
                string datach2 = sr.ReadToEnd();
                sr.Close();
                Dispatcher.BeginInvoke(() =>
                {
                    //读出AQI的值
                    string pattern = "\\s{2}\\d{1,3}";
                    Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                    Match match = regex.Match(datach2);
                    int AQI = 0;
                    int[] aqiValues = new int[29];
                    int aqiCount = 0;
                    int segment = 0;
                    for (; match.Success && aqiCount < 29; match = match.NextMatch(), aqiCount++)
                    {
                        AQI = Convert.ToInt16(match.ToString());
                        aqiValues[aqiCount] = AQI;
                        DrawEllipseCH30(14 * aqiCount + 5, AQI + 5);
                    }
                    // aqiValues[0] is the first value found in the page, or 0 when nothing
                    // matched.
                    flashThree_Loaded(aqiValues[0].ToString());
                    CHNumber.Text = aqiValues[0].ToString();
                    CHUpdateT.Text = DateTime.Now.ToString("yyyy-MM-dd HH:00");

                    for (; segment < aqiCount - 1; segment++)
                    {
                        DrawLineDownCH30(14 * segment + 8, aqiValues[segment], 14 * (segment + 1) + 8, aqiValues[segment + 1]);
                    }
                    //读出横坐标时间数据
                    pattern = "\\d{4}\\-\\d{2}\\-\\d{2}\\s{2}";
                    regex = new Regex(pattern, RegexOptions.IgnoreCase);
                    match = regex.Match(datach2);
                    int day = 0;
                    int[] days = new int[30];
                    int dayCount = 0;
                    for (; match.Success && dayCount < 30; match = match.NextMatch(), dayCount++)
                    {
                        day = Convert.ToInt16(match.ToString().Substring(8, 2));
                        days[dayCount] = day;
                    }
                    PROGRACH.Visibility = Visibility.Collapsed;
                    CHRECT.Visibility = Visibility.Collapsed;
                    USRECT.Visibility = Visibility.Collapsed;
                    ApplicationBar.IsVisible = true;
                    chtime30.Text = days[28].ToString() + "         " + days[25].ToString() + "         " + days[20].ToString() + "         " + days[15].ToString() + "         " + days[10].ToString() + "         " + days[5].ToString() + "         " + days[0].ToString();
                });
            }
            catch
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("网速不给力哦!");
                });
            }
        }
        #endregion
        #region 广告服务
        /// <summary>
        /// Adds a 460×72 banner into GMiDi, once for the page.
        /// </summary>
        private void InitAdBanner()
        {
            // The banner is aligned to the top-right corner of GMiDi.
            AdBanner ad = new AdBanner(SizeModel.Size_460_X_72);
            ad.VerticalAlignment = VerticalAlignment.Top;
            ad.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            GMiDi.Children.Add(ad);
        }

        #endregion
    }
}
