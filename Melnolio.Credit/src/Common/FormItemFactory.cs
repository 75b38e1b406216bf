/*
 * Converts FormItem records to and from two other shapes: a JSON object and a FormVO view object.
 * Each Create sets the shared fields first. It then copies the fields for the show type, mapping
 * the string codes AD_SHOW_ICON_TXT, AD_SHOW_BANNER and AD_SHOW_WEBVIEW to and from
 * BannerDisplayEnum values.
 */
using System;
using System.Json;

namespace Melnolio.Credit.Common {
    class FormItemFactory {
        public FormItem Create(JsonObject json) {
            // expireTime is a number of seconds from now; it is kept raw in Expire and as an
            // absolute ExpireTime. Example: 3600 expires one hour after creation. ShowSequence and
            // DisplayCount start at 0, so new forms sort first in FormDAO.LoadUseableForm.
            FormItem formItem = new FormItem {
                Id = (string)json["id"],
                Name = (string)json["name"],
                ShowType = (string)json["showType"],
                ClickEffect = (string)json["clickEffect"],
                Expire = (int)json["expireTime"],
                ExpireTime = DateTime.Now.AddSeconds((double)json["expireTime"]),
                ShowSequence = 0,
                DisplayCount = 0
            };
            // An unknown showType leaves every type-specific field unset.
            switch (formItem.ShowType) {
                case "AD_SHOW_ICON_TXT":
                    formItem.Title = (string)json["title"];
                    formItem.SubTitle = (string)json["subtitle"];
                    formItem.IconUrl = (string)json["iconUrl"];
                    break;
                case "AD_SHOW_BANNER":
                    formItem.PicUrl = (string)json["bannerPicUrl"];
                    break;
                case "AD_SHOW_WEBVIEW":
                    formItem.WebUrl = (string)json["webviewUrl"];
                    break;
            }

            return formItem;
        }

        public FormItem Create(Melnolio.Credit.Banner.Model.FormVO vo) {
            // Expire, ShowSequence and DisplayCount are not copied and keep their defaults;
            // ExpireTime is copied as is.
            var format = new FormItem {
                   Id = vo.Id,
                   Name = vo.Name,
                   ClickEffect = vo.ClickEffect,
                   ExpireTime = vo.ExpireTime
            };

            switch (vo.ShowType) {
                case Melnolio.Credit.Banner.Model.BannerDisplayEnum.IconText:
                    // If the VO's runtime type does not match its ShowType, ShowType stays unset
                    // and only the shared fields are filled.
                    if (vo is Banner.Model.DisplayIconTextVO) {
                        var newVO = vo as Banner.Model.DisplayIconTextVO;
                        format.ShowType = "AD_SHOW_ICON_TXT";
                        format.Title = newVO.Title;
                        format.SubTitle = newVO.SubTitle;
                        format.IconUrl = newVO.IconUrl;
                    }
                    break;
                case Melnolio.Credit.Banner.Model.BannerDisplayEnum.Image:
                    if (vo is Banner.Model.DisplayImageVO) {
                        var newVO = vo as Banner.Model.DisplayImageVO;
                        format.ShowType = "AD_SHOW_BANNER";
                        format.PicUrl = newVO.PicUrl;
                    }
                    break;
                case Melnolio.Credit.Banner.Model.BannerDisplayEnum.Web:
                    if (vo is Banner.Model.DisplayWebVO) {
                        var newVO = vo as Banner.Model.DisplayWebVO;
                        format.ShowType = "AD_SHOW_WEBVIEW";
                        format.WebUrl = newVO.WebUrl;
                    }
                    break;
            }

            return format;
        }
    }
}
