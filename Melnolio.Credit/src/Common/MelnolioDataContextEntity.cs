/*
 * Defines the two LINQ to SQL row types stored locally. FormItem keeps a received banner form and
 * holds the fields of every display mode side by side. ShowLogItem keeps one start and end record
 * of a banner being shown. Each setter raises PropertyChanging before it assigns and
 * PropertyChanged after, and this is how a DataContext tracks edits to rows it has loaded.
 * FormItem stores ShowType as the raw server string, which FormVoFactory.Create(FormItem) later
 * maps back to a display subclass.
 */
using System;
using System.Json;
using System.ComponentModel;
using System.Data.Linq.Mapping;

namespace Melnolio.Credit.Common
{
    /// <summary>
    /// Each row holds one form. Its Id column is the server's form id and is separate from the
    /// generated LocalId key.
    /// </summary>
    [Table]
    class FormItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private int _localId;
       //数据库内部自增ID,  不参加业务类型的逻辑
        [Column(IsPrimaryKey = true, DbType = "INT NOT NULL Identity", IsDbGenerated = true, AutoSync = AutoSync.OnInsert, CanBeNull = false)]
        public int LocalId
        {
            get
            {
                return _localId;
            }
            set
            {
                // Skipping equal values means no change events fire, so the row is not marked
                // dirty when nothing changed.
                if (_localId != value)
                {
                    NotifyPropertyChanging("LocalId");
                    _localId = value;
                    NotifyPropertyChanged("LocalId");
                }
            }
        }

        #region property of MelnolioForm
        private string _id;
        /// <summary>
        /// This is not a key column, so nothing in the mapping stops two rows from sharing the same
        /// server Id.
        /// </summary>
        [Column]
        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    NotifyPropertyChanging("Id");
                    _id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }
        private string _showType;
        /// <summary>
        /// Stored as the raw showType string. FormVoFactory.Create(FormItem) recognises only
        /// AD_SHOW_ICON_TXT, AD_SHOW_BANNER and AD_SHOW_WEBVIEW and returns null for any other
        /// value.
        /// </summary>
        [Column]
        public string ShowType
        {
            get { return _showType; }
            set
            {
                if (_showType != value)
                {
                    NotifyPropertyChanging("ShowType");
                    _showType = value;
                    NotifyPropertyChanged("ShowType");
                }
            }
        }
        private string _clickEffect;
        [Column]
        public string ClickEffect
        {
            get { return _clickEffect; }
            set
            {
                if (_clickEffect != value)
                {
                    NotifyPropertyChanging("ClickEffect");
                    _clickEffect = value;
                    NotifyPropertyChanged("ClickEffect");
                }
            }
        }
        private int _expire;
        /// <summary>
        /// Relative lifetime, which the JSON path of FormVoFactory reads as seconds. ExpireTime
        /// holds the absolute moment.
        /// </summary>
        [Column]
        public int Expire
        {
            get { return _expire; }
            set
            {
                if (_expire != value)
                {
                    NotifyPropertyChanging("Expire");
                    _expire = value;
                    NotifyPropertyChanged("Expire");
                }
            }
        }
        private DateTime _expireTime;
        /// <summary>
        /// Absolute expiry. FormVoFactory.Create(FormItem) copies it unchanged instead of
        /// recomputing it from Expire.
        /// </summary>
        [Column]
        public DateTime ExpireTime
        {
            get { return _expireTime; }
            set
            {
                if (_expireTime != value)
                {
                    NotifyPropertyChanging("ExpireTime");
                    _expireTime = value;
                    NotifyPropertyChanged("ExpireTime");
                }
            }
        }
        private string _name;
        [Column]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    NotifyPropertyChanging("Name");
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
        private int _width;
        [Column]
        public int Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    NotifyPropertyChanging("Width");
                    _width = value;
                    NotifyPropertyChanged("Width");
                }
            }
        }
        private int _height;
        [Column]
        public int Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    NotifyPropertyChanging("Height");
                    _height = value;
                    NotifyPropertyChanged("Height");
                }
            }
        }
        private int _displayCount;
        /// <summary>
        /// Nothing in these types changes this counter, so a caller that updates it must also
        /// submit the change through the DataContext.
        /// </summary>
        [Column]
        public int DisplayCount
        {
            get { return _displayCount; }
            set
            {
                if (_displayCount != value)
                {
                    NotifyPropertyChanging("DisplayCount");
                    _displayCount = value;
                    NotifyPropertyChanged("DisplayCount");
                }
            }
        }
        /// <summary>
        /// This is the value read at startup to set MelnolioConfig.MaxFormShowSequence.
        /// </summary>
        private int _showSequence;
        [Column]
        public int ShowSequence
        {
            get { return _showSequence; }
            set
            {
                if (_showSequence != value)
                {
                    NotifyPropertyChanging("ShowSequence");
                    _showSequence = value;
                    NotifyPropertyChanged("ShowSequence");
                }
            }
        }
        #endregion

        #region Data for BannerDISPLAY_TYPE_IconAndText
        // let's call it  text data
        private string _title;
        /// <summary>
        /// Field for the icon-and-text mode, which FormVoFactory copies into
        /// DisplayIconTextVO.Title.
        /// </summary>
        [Column]
        public string Title
        {
            get { return _title; }
            set
            {
                // Unlike the setters above, the setters for the text and picture fields raise both
                // events on every assignment, even when the value is equal.
                NotifyPropertyChanging("Title");
                _title = value;
                NotifyPropertyChanged("Title");
            }
        }
        private string _subTitle;
        [Column]
        public string SubTitle
        {
            get { return _subTitle; }
            set
            {
                NotifyPropertyChanging("SubTitle");
                _subTitle = value;
                NotifyPropertyChanged("SubTitle");
            }
        }
        private string _iconUrl;
        [Column]
        public string IconUrl
        {
            get { return _iconUrl; }
            set
            {
                NotifyPropertyChanging("IconUrl");
                _iconUrl = value;
                NotifyPropertyChanged("IconUrl");
            }
        }
        #endregion

        #region Data for BannerDISPLAY_TYPE_PicUrl
        // let's call it  picture data
        private string _webUrl;
        /// <summary>
        /// Page address used by AD_SHOW_WEBVIEW forms, even though it sits in this picture region
        /// next to PicUrl.
        /// </summary>
        [Column]
        public string WebUrl
        {
            get { return _webUrl; }
            set
            {
                NotifyPropertyChanging("WebUrl");
                _webUrl = value;
                NotifyPropertyChanged("WebUrl");
            }
        }
        /// <summary>
        /// Image address used by AD_SHOW_BANNER forms.
        /// </summary>
        private string _picUrl;
        [Column]
        public string PicUrl
        {
            get { return _picUrl; }
            set
            {
                NotifyPropertyChanging("PicUrl");
                _picUrl = value;
                NotifyPropertyChanged("PicUrl");
            }
        }
        #endregion

        // Version column aids in update conflict detection.
        [Column(IsVersion = true)]
        private System.Data.Linq.Binary _version;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is null when it has no subscribers, and invoking it then would throw, so it is
        /// checked first.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// This must fire before the field changes so that a listener, such as the DataContext
        /// change tracker, can capture the old value.
        /// </summary>
        private void NotifyPropertyChanging(String propertyName)
        {
            if (null != PropertyChanging)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
   
    
    /// <summary>
    /// One display interval for one banner. ShowLogItemConvert turns these rows into the JSON array
    /// sent with a show-log report.
    /// </summary>
    [Table]
    class ShowLogItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private int _localId;
       //数据库内部自增ID,  不参加业务类型的逻辑
        [Column(IsPrimaryKey = true, DbType = "INT NOT NULL Identity", IsDbGenerated = true, AutoSync = AutoSync.OnInsert, CanBeNull = false)]
        public int LocalId
        {
            get
            {
                return _localId;
            }
            set
            {
                if (_localId != value)
                {
                    NotifyPropertyChanging("LocalId");
                    _localId = value;
                    NotifyPropertyChanged("LocalId");
                }
            }
        }

        #region property of MelnolioForm
        /// <summary>
        /// Banner id, which ShowLogItemConvert writes under the key bannerId.
        /// </summary>
        private string _id;
        [Column]
        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    NotifyPropertyChanging("Id");
                    _id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// Kept as a DateTime here, whereas ShowLogVO uses long values. ShowLogItemConvert turns it
        /// into a formatted string.
        /// </summary>
        private DateTime _startTime;
        [Column]
        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    NotifyPropertyChanging("StartTime");
                    _startTime = value;
                    NotifyPropertyChanged("StartTime");
                }
            }
        }
        private DateTime _endTime;
        [Column]
        public DateTime EndTime
        {
            get { return _endTime; }
            set
            {
                if (_endTime != value)
                {
                    NotifyPropertyChanging("EndTime");
                    _endTime = value;
                    NotifyPropertyChanged("EndTime");
                }
            }
        }
        #endregion

        // Version column aids in update conflict detection.
        [Column(IsVersion = true)]
        private System.Data.Linq.Binary _version;

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangingEventHandler PropertyChanging;
        private void NotifyPropertyChanging(String propertyName)
        {
            if (null != PropertyChanging)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }


        /// <summary>
        /// Doubled braces produce literal braces. StartTime uses the full default format but
        /// EndTime shows only the short time, so an entry reads like {Id:2_520, StartTime:&lt;date
        /// and time&gt;, EndTime:&lt;time&gt;  }.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{{Id:{0}, StartTime:{1}, EndTime:{2}  }}", Id, StartTime.ToString(), EndTime.ToShortTimeString());
        }
    }
}
