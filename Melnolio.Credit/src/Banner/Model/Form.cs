/*
 * Holds the display models for a banner form and builds them either from a server JSON object or
 * from a stored FormItem row. FormVO carries the fields every form shares, and each subclass adds
 * the content for one display mode: a picture, an icon with two text lines, or a web page.
 * FormVoFactory picks the subclass from the showType string and fills that subclass's fields
 * inside the switch, then copies the shared fields afterwards. The two Create paths handle expiry
 * differently: the JSON path turns a relative seconds count into an absolute time, while the row
 * path keeps the absolute time already stored.
 */
using System;
using System.Json;
using System.Runtime.Serialization.Json;
using Melnolio.Credit.Banner;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Banner.Model
{
    class FormVO
    {
        private string _id;
        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        private string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        private string _mcpaPackageName;       
        public string  McpaPackageName
        {
            get
            {
                return _mcpaPackageName;
            }
            set
            {
                _mcpaPackageName = value;
            }
        }
        private string  _clickEffect;
        public string ClickEffect
        {
            get
            {
                return _clickEffect;
            }
            set
            {
                _clickEffect = value;
            }
        }
        /// <summary>
        /// Relative lifetime as received. On the JSON path it is read as a number of seconds and
        /// used to compute ExpireTime.
        /// </summary>
        private int _expire;
        public int Expire
        {
            get
            {
                return _expire;
            }
            set
            {
                _expire = value;
            }
        }
        /// <summary>
        /// Absolute expiry moment. The JSON path derives it from Expire, and the row path copies it
        /// straight from storage.
        /// </summary>
        private DateTime _expireTime;
        public DateTime ExpireTime
        {
            get
            {
                return _expireTime;
            }
            set
            {
                _expireTime = value;
            }
        }
        /// <summary>
        /// The factory sets this to match the subclass it creates, so a caller can switch on
        /// ShowType instead of testing the runtime type.
        /// </summary>
        protected BannerDisplayEnum _showType;
        public BannerDisplayEnum ShowType
        {
            get
            {
                return _showType;
            }
            set
            {
                _showType = value;
            }
        }

        private int width;
        public int Width { get => width; set => width = value; }

        private int height;
        public int Height { get => height; set => height = value; }

        public FormVO(){}

    }

    /// <summary>
    /// Content for the AD_SHOW_BANNER mode, which is a single picture.
    /// </summary>
    class DisplayImageVO : FormVO
    {
        private string _picUrl;
        public string PicUrl
        {
            get
            {
                return _picUrl;
            }
            set
            {
                _picUrl = value;
            }
        }
    }

    /// <summary>
    /// Content for the AD_SHOW_ICON_TXT mode, which is an icon beside a title and a subtitle.
    /// </summary>
    class DisplayIconTextVO : FormVO
    {
        private string _title;

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private string _subTitle;

        public string SubTitle
        {
            get { return _subTitle; }
            set { _subTitle = value; }
        }

        private string _iconUrl;

        public string IconUrl
        {
            get { return _iconUrl; }
            set { _iconUrl = value; }
        }
     
    }

    /// <summary>
    /// Content for the AD_SHOW_WEBVIEW mode, which is one page address.
    /// </summary>
    class DisplayWebVO : FormVO
    {
        private string _webUrl;

        public string WebUrl
        {
            get { return _webUrl; }
            set { _webUrl = value; }
        }
    }

    class FormVoFactory {
        
        /// <summary>
        /// Reads the server's JSON field names. Only the three showType strings below choose a
        /// subclass, and the shared fields are assigned to whatever the switch produced.
        /// </summary>
        public FormVO Create(JsonObject json) {
            FormVO form = null;
            
            string show = (string)json["showType"];//AD_SHOW_WEBVIEW / AD_SHOW_BANNER / AD_SHOW_ICON_TXT
            switch (show)
            {
                case "AD_SHOW_ICON_TXT":
                    form = new DisplayIconTextVO() { ShowType = BannerDisplayEnum.IconText, Title = (string)json["title"], SubTitle = (string)json["subtitle"], IconUrl = (string)json["iconUrl"] };
                    break;
                case "AD_SHOW_BANNER":
                    form = new DisplayImageVO() { ShowType = BannerDisplayEnum.Image, PicUrl = (string)json["bannerPicUrl"] };
                    break;
                case "AD_SHOW_WEBVIEW":
                    form = new DisplayWebVO() { ShowType = BannerDisplayEnum.Web, WebUrl = (string)json["webviewUrl"] };
                    break;
            }

            form.Id = (string)json["id"];
            form.Name = (string)json["name"];
            form.McpaPackageName = (string)json["mcpaPackageName"];
            form.ClickEffect = (string)json["clickEffect"];
            form.Expire = (int)json["expireTime"];
            // Expiry is measured from the moment of parsing. For example, an expireTime of 3600
            // gives a time one hour after this call, so parsing the same JSON again later pushes
            // the expiry forward.
            form.ExpireTime = DateTime.Now.AddSeconds( form.Expire);

            return form;
        }

        /// <summary>
        /// Rebuilds a form from a stored row. It returns null when the stored ShowType matches none
        /// of the three cases, so callers must check the result.
        /// </summary>
        public FormVO Create(FormItem item)
        {
            FormVO formVO=null;

            string show = item.ShowType;//AD_SHOW_WEBVIEW / AD_SHOW_BANNER / AD_SHOW_ICON_TXT
            switch (show)
            {
                case "AD_SHOW_ICON_TXT":
                    formVO = new DisplayIconTextVO() { ShowType = BannerDisplayEnum.IconText, Title = item.Title, SubTitle = item.SubTitle, IconUrl = item.IconUrl };
                    break;
                case "AD_SHOW_BANNER":
                    formVO = new DisplayImageVO() { ShowType = BannerDisplayEnum.Image, PicUrl = item.PicUrl };
                    break;
                case "AD_SHOW_WEBVIEW":
                    formVO = new DisplayWebVO() { ShowType = BannerDisplayEnum.Web, WebUrl = item.WebUrl };
                    break;
            }

            // The shared fields are copied only when a subclass was chosen, which is what lets an
            // unknown type come back as null.
            if (formVO != null)
            {
                formVO.Id = item.Id;
                formVO.Name = item.Name;
                formVO.ClickEffect = item.ClickEffect;
                formVO.Expire = item.Expire;
                // The stored absolute time is copied as it is, not recomputed from Expire, so a
                // reloaded form keeps the expiry held in the row.
                formVO.ExpireTime = item.ExpireTime;
            }

            return formVO;
        }
    }
}
