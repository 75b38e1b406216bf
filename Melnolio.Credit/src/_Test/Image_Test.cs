using System;
using System.Windows.Media.Imaging;

using Melnolio.Credit.Common;

namespace Melnolio.Credit._Test
{
    public class Image_Test
    {
        const string test_url = "http://img11.3lian.com/icon/05/07.jpg";

        private int i = 0;

        public Image_Test() { }

        ImageProxy imageProxy;
        public testHandler LoadHandler;

        public testHandler SaveHandler;

        public void testBeginLoadAsync()
        {
            // The index moves before it is used, so the first call loads imageArr[1] and wraps to
            // 0 after the last entry. An empty array makes the modulo throw DivideByZeroException.
            i = (i + 1) % DB_Test.imageArr.Length;
            imageProxy = new ImageProxy(new Uri(DB_Test.imageArr[i]));
            imageProxy.LoadImageCompleted += new EventHandler<LoadImageCompletedEventArgs>(imageProxy_LoadImageCompleted);
            imageProxy.BeginLoadAsync();
         }

        public BitmapImage testLoadImage()
        {
            // imageProxy is set only in testBeginLoadAsync, so that method must have run before
            // this one.
            return imageProxy.LoadFromIsolated(new Uri(test_url));
        }

        void imageProxy_LoadImageCompleted(object sender, LoadImageCompletedEventArgs e)
        {
            // A loaded bitmap is passed on only when the load produced one and LoadHandler is
            // attached; otherwise it is dropped.
            if(e.BitmapImage!=null && LoadHandler!=null)
            {
                LoadHandler(e.BitmapImage);
            }
        }
      
    }
}
