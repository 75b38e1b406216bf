/*
 * Gets the image for one URI, using a copy cached in isolated storage when there is one, and
 * otherwise downloading it with WebClient and caching it as a JPEG. A caller attaches
 * LoadImageCompleted and then calls BeginLoadAsync. On a cache hit the event fires before
 * BeginLoadAsync returns; otherwise it fires from the download callback. Reading and saving both
 * build the cache path from the LocalFilePath delegate, so they agree on the file name. The event
 * is raised without a null check, so a handler must be attached first.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Melnolio.Credit.Common;
using System.Windows.Media.Imaging;
using System.IO;
using System.IO.IsolatedStorage;


namespace Melnolio.Credit.Common
{
    /// <summary>
    /// 从远程加载，然后保存到本地隔离存储。
    /// 从隔离存储中加载。
    /// 
    /// 调用方法，
    ///  是BeginLoadAsync方法
    ///  和 加载完成时返回LoadImageCompleted 这两个函数
    /// 
    /// </summary>
    public class ImageProxy
    {
        /// <summary>
        /// 加载完成时，返回事件。
        /// </summary>
        public event EventHandler<LoadImageCompletedEventArgs> LoadImageCompleted;

        /// <summary>
        /// 图片本星记录在隔离存储中的资源文件夹。
        /// </summary>
        public static readonly string DIR_IMAGES = "Images";


        /// <summary>
        /// 本地数据文件地址
        /// </summary>
        private GenImageFilePath LocalFilePath;

        /// <summary>
        /// 图片的URI.绝对路径.
        /// </summary>
        Uri uri;

        /// <summary>
        /// The image service.
        /// </summary>
        /// <param name="uri"></param>
        public ImageProxy(Uri uri)
        {
            this.uri = uri;
            // The cache name comes from the hash-based converter, not convert2CustomString;
            // changing this delegate changes where existing cache files are looked for.
            LocalFilePath = new GenImageFilePath(convert2CustomString_mock);
        }

        /// <summary>
        /// Loads the image async.
        /// </summary>
        public void BeginLoadAsync()
        {
            // A cache hit yields a decoded bitmap, while a missing file yields null and leads to
            // the download.
            BitmapImage bitmap = LoadFromIsolated(uri);

            if (bitmap == null)
            {
                LoadImageAsync(uri);
            }
            else
            {
                // This runs synchronously inside BeginLoadAsync, so handlers cannot assume they
                // are called later.
                LoadImageCompleted(this, new LoadImageCompletedEventArgs()
                {
                    IsSucceed = true,
                    BitmapImage = bitmap,
                    ImageUri = uri
                });
            }
        }

        /// <summary>
        /// Each call uses a new WebClient, and the completion handler uses the uri field rather
        /// than this parameter.
        /// </summary>
        private void LoadImageAsync(Uri uri)
        {
            WebClient webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            webClient.OpenReadAsync(uri);
        }

        void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // On failure only IsSucceed is set, so ImageUri and BitmapImage stay null.
            if (e.Error != null)
            {
                // 可能会出错，单仍然走这里.
                LoadImageCompleted(this, new LoadImageCompletedEventArgs()
                {
                    IsSucceed = false //加载.
                });
            }
            else
            {
                Stream stream = e.Result;
                BitmapImage bmpImage = new BitmapImage();
                bmpImage.SetSource(stream);
                stream.Close();

                //保存图片.
                SaveToIsolated(uri, bmpImage);

                // The event follows the save, so an exception thrown while saving means the event
                // is never raised for this load.
                LoadImageCompleted(this, new LoadImageCompletedEventArgs()
                {
                    IsSucceed = true,
                    BitmapImage = bmpImage,
                    ImageUri = uri
                });

            }
        }

        /// <summary>
        /// 加载图片从隔离存储.
        /// 
        /// 如果加载失败，就返回null.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns></returns>
        public BitmapImage LoadFromIsolated(Uri uri)
        {
            // Returns null when no cached file exists; the path is the Images folder joined with
            // the name from LocalFilePath.
            BitmapImage bitmap = null;
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string imagePath = LocalFilePath(uri);
                string localFromPath = System.IO.Path.Combine(DIR_IMAGES, imagePath);
                if (storage.FileExists(localFromPath))
                {
                    using (IsolatedStorageFileStream fileStream = storage.OpenFile(localFromPath, FileMode.Open, FileAccess.Read))
                    {
                        bitmap = new BitmapImage();
                        bitmap.SetSource(fileStream);
                    }
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Re-encodes the bitmap as a JPEG at quality 100 and at its own pixel size, creating the
        /// Images folder first if needed; CreateFile replaces any existing file. Failures surface
        /// as exceptions rather than as a false result.
        /// </summary>
        public bool SaveToIsolated(Uri uri, BitmapImage bitmap)
        {
            bool success = false;
            using (IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The WriteableBitmap wrapper supplies SaveJpeg, which BitmapImage lacks.
                WriteableBitmap writeableBmp = new WriteableBitmap(bitmap);

                if (!storage.DirectoryExists(DIR_IMAGES))
                {
                    storage.CreateDirectory(DIR_IMAGES);
                }

                string imagePath = LocalFilePath(uri);
                string saveToPath = System.IO.Path.Combine(DIR_IMAGES, imagePath);
                using (IsolatedStorageFileStream fileStream = storage.CreateFile(saveToPath))
                {
                    writeableBmp.SaveJpeg(fileStream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
                    success = true;
                }
            }
            return success;
        }
        /// <summary>
        /// 将URI转化为本地加载地址
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <returns></returns>
        public string convert2CustomString(Uri uri)
        {
            // Builds a name from host and path with each slash turned into a dot, so host h with
            // path /img/x.png gives h.img.x.png; the query string is dropped.
            string str = string.Empty;

            //注意这个反引号./ 表示的是符号. \为转移符号.
            //除去非法字符.
            string pattern = @"\/";

            //主机名.
            string StrHost = uri.Host + uri.AbsolutePath;
            str = System.Text.RegularExpressions.Regex.Replace(StrHost, pattern, ".");
            return str;
        }

        public string convert2CustomString_mock(Uri uri)
        {
            // The name is test_ plus the absolute value of the URI string's hash plus .jpg;
            // Math.Abs throws OverflowException if the hash is int.MinValue.
            string str = "test_" + Math.Abs(uri.AbsoluteUri.GetHashCode()) + ".jpg";
            return str;
        }

    }
}
