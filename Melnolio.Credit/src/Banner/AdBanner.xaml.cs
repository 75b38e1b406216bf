/*
 * Rotates ad views inside a fixed-size banner control. A DispatcherTimer started on Loaded asks
 * the BannerController for new display content on every tick. The controller's Completed event
 * hands back a UserControl, which AddNewContent either shows directly or brings in with a
 * CubicTransformer animation over the current one. Each shown ad gets a ShowLogItem: its start is
 * stamped when the ad is queued, and its end is stamped when the next ad finishes replacing it.
 * The controller then receives that item through AddShowLog. The size model fixes Width and Height
 * once, through SizeModelUtil.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Melnolio.Credit.Banner.Control;
using Melnolio.Credit.Banner.View;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Banner
{
    public partial class AdBanner : UserControl
    {
        public AdBanner()
        {
            this.InitializeComponent();
            // The Completed handler is attached here, before Loaded can start the timer, so no
            // reply from GetDisplayAsync arrives without a listener.
            controller.Completed += new EventHandler<GetBannerDiplayCompletedEventArgs>(cotroller_GetBannerDisplayCompleted);

            //窗口切换
            this.Loaded += new RoutedEventHandler(AdBanner_Loaded);
            this.Unloaded += new RoutedEventHandler(AdBanner_Unloaded);

        }

        public AdBanner(SizeModel sizeModel)
        {
            this.InitializeComponent();
            this.AdSizeModel = sizeModel;
            // Assigning AdSizeModel on the line above already passes the model to the controller
            // and locks the size, so any later AdSizeModel assignment is ignored.
            controller.AdSizeModel = sizeModel;
            controller.Completed += new EventHandler<GetBannerDiplayCompletedEventArgs>(cotroller_GetBannerDisplayCompleted);

            //窗口切换
            this.Loaded += new RoutedEventHandler(AdBanner_Loaded);
            this.Unloaded += new RoutedEventHandler(AdBanner_Unloaded);

        }


        /// <summary>
        /// Backing store for AdSizeModel, registered under the name SizeModel, which differs from
        /// the CLR property name.
        /// </summary>
        public static readonly DependencyProperty SizeModelProperty
           = DependencyProperty.Register("SizeModel", typeof(SizeModel), typeof(AdBanner), new PropertyMetadata(new PropertyChangedCallback(SizeModelChangedCallback)));

        private static void SizeModelChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            //暂时空实现
            AdBanner adBanner = obj as AdBanner;
           
        }

        public SizeModel AdSizeModel
        {
            get
            {
                return (SizeModel)GetValue(AdBanner.SizeModelProperty);
            }
            set
            {
                // Only the first assignment counts, because the flag is cleared below. Later
                // values leave the property, the controller and the size unchanged. Example:
                // setting Size_200_X_200 and then Size_50_X_50 leaves a 200 by 200 banner.
                if (isNoneOfAdSizeModel)
                {
                    SetValue(AdBanner.SizeModelProperty, value);
                    controller.AdSizeModel = value;

                    SizeModelUtil util = new SizeModelUtil(value);
                    this.Width = util.AdWidth;
                    this.Height = util.AdHeight;

                    isNoneOfAdSizeModel = false;
                }
            }
        }

        /// <summary>
        /// Reapplies the pixel size from the current size model each time a template is applied; a
        /// value SizeModelUtil does not list gives 460 by 72.
        /// </summary>
        public override void OnApplyTemplate()
        {
            SizeModelUtil util = new SizeModelUtil(AdSizeModel);
            this.Width = util.AdWidth;
            this.Height = util.AdHeight;

            base.OnApplyTemplate();
        }

        private void AdBanner_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping on unload keeps a banner that has left the visual tree from requesting ads;
            // Loaded restarts the same timer.
            timer.Stop();
        }

        private void AdBanner_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer and its Tick handler are created only on the first Loaded, so repeated
            // Loaded and Unloaded cycles never attach a second handler.
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Tick += (s, args) =>
                {
                    // The first tick comes after the timer's default interval of zero, so a
                    // request goes out right after loading. Each tick then sets the interval to
                    // SwitchInterval seconds for the ticks that follow.
                    this.controller.GetDisplayAsync();

                    //Next Interval ,beat 和效率
                    timer.Interval = TimeSpan.FromSeconds(SwitchInterval);
                };
               
            }
            timer.Start();
        }

        /// <summary>
        /// Requests one ad at once, outside the timer's schedule.
        /// </summary>
        public void TestGetContent()
        {
            controller.GetDisplayAsync();
        }

        //获取广告视图
        private void cotroller_GetBannerDisplayCompleted(object sender, GetBannerDiplayCompletedEventArgs e)
        {
            // Failed replies, and successful ones without content, are dropped; the banner keeps
            // its current ad until the next tick.
            if (e.IsSucceed)
            {
                if (null != e.DisplayContent)
                {
                    UserControl displayContent = e.DisplayContent;

                    // The content's DataContext must be a FormVO, otherwise reading Id throws. The
                    // Id is read before the content is handed to AddNewContent.
                    String currAdId = (displayContent.DataContext as Melnolio.Credit.Banner.Model.FormVO).Id; //当前广告Id
                    AddNewContent(displayContent,towardFactory.CreateRandom());

                    // The show sequence is advanced for this ad only after it has been queued for
                    // display.
                    controller.IncreaseShowSequence(currAdId);
                }
              
            }

        }

        //添加广告视图
        public void AddNewContent(UIElement adContent, Toward toward = Toward.RIGHT)
        {
            //无显示广告
            if (LayoutRoot.Children.Count == 0)
            {
                // First ad: it is shown without animation and SwitchAd fires at once.
                LayoutRoot.Children.Add(adContent);
                
                curContent = adContent;
                OnSwitchAdHandler(new EventArgs());
            }
            else
            {
                //转出的广告的展示记录
                Common.ShowLogItem shownLogItem = curShowLogItem;
                // The outgoing ad's log item is captured in a local above because curShowLogItem
                // is replaced at the end of this method, long before the transition finishes.
                CubicTransformer transformer = new CubicTransformer()
                {
                    TweenToward = toward,
                    NewElement = adContent,
                    CurElement = curContent,
                    Container = LayoutRoot
                };

                // Runs when the animation ends, and reads curContent at that moment. If curContent
                // is no longer in LayoutRoot, the swap and SwitchAd are skipped, but the outgoing
                // log is still written.
                transformer.Completed += (obj, args) =>
                {
                    //移除当前的
                    if (LayoutRoot.Children.Contains(curContent))
                    {
                        LayoutRoot.Children.Remove(curContent);
                        preContent = curContent;

                        // The casts below require adContent to be a UserControl.
                        curContent = adContent;

                        (curContent as UserControl).HorizontalAlignment = HorizontalAlignment.Stretch;
                        (curContent as UserControl).VerticalAlignment = VerticalAlignment.Stretch;
                        (curContent as UserControl).HorizontalContentAlignment = HorizontalAlignment.Stretch;
                        (curContent as UserControl).VerticalContentAlignment = VerticalAlignment.Stretch;

                        OnSwitchAdHandler(new EventArgs());
                    }

                    if (shownLogItem != null)
                    {
                        // EndTime is taken once the new ad has fully replaced the old one, so the
                        // logged span includes the transition.
                        shownLogItem.EndTime = DateTime.Now;
                        preShowLogItem = shownLogItem;
                        controller.AddShowLog(preShowLogItem);//加入显示列表
                    }

                };

                transformer.Begin();

              
            }

            // Every added ad, first or not, starts a new log item now; its Id comes from the same
            // FormVO DataContext.
            curShowLogItem = new Common.ShowLogItem()
                            {
                                Id = ((adContent as UserControl).DataContext as Melnolio.Credit.Banner.Model.FormVO).Id,
                                StartTime = DateTime.Now
                            };

        }
        public event EventHandler<EventArgs> SwitchAd;
        private void OnSwitchAdHandler(EventArgs e)
        {
            if (null != e && null != SwitchAd)
                SwitchAd(this, e);
        }

        readonly BannerController controller = new BannerController();
        private UIElement preContent; //上一窗口，主要为了停止视频信息
        private UIElement curContent; //当前窗口
        private UIElement postContent; //最新窗口

        private TowardFactory towardFactory = new TowardFactory();
        //广告Log ，控制广告展示时间
        private Common.ShowLogItem curShowLogItem;
        private Common.ShowLogItem preShowLogItem;

        private int _SwitchInterval = 10;
        public int SwitchInterval
        {
            // Each read lets a positive AdkViewInterval from the developer config overwrite the
            // stored value, so the config wins over the setter. Example: after SwitchInterval = 5,
            // a config value of 20 gives 20, and a config value of 0 gives 5.
            private get
            {
                if (MelnolioConfig.DevUserConfig != null)
                {
                    if (MelnolioConfig.DevUserConfig.AdkViewInterval > 0)
                    {
                        _SwitchInterval = MelnolioConfig.DevUserConfig.AdkViewInterval;
                    }
                }
                return _SwitchInterval;

            }
            set
            {
                _SwitchInterval = value;
            }
        }

        /// <summary>
        /// Created by the first Loaded and reused afterwards.
        /// </summary>
        private DispatcherTimer timer; 

        //初始化时,赋予其值
        private bool isNoneOfAdSizeModel = true;
    }

    internal class SizeModelUtil
    {
        public int AdWidth { get; private set; }
        public int AdHeight { get; private set; }

        /// <summary>
        /// Maps each SizeModel value to banner pixels; any value not listed gets 460 by 72, the
        /// same as Size_460_X_72.
        /// </summary>
        public SizeModelUtil(SizeModel model)
        {
            switch (model)
            {
                case SizeModel.Size_460_X_72:
                    {
                        AdWidth = 460;
                        AdHeight = 72;
                        break;
                    }
                case SizeModel.Size_200_X_200:
                    {
                        AdWidth = 200;
                        AdHeight = 200;
                        break;
                    }
                case SizeModel.Size_50_X_50:
                    {
                        AdWidth = 50;
                        AdHeight = 50;
                        break;
                    }
                default :
                    {
                        AdWidth = 460;
                        AdHeight = 72;
                        break;
                    }
            }
        }
    }
}
