/*
 * Builds request tokens from the CTokenGen instance. The constructor calls start with the app id,
 * app secret and device id from MelnolioConfig, and every new TokenProxy calls start again.
 * GetToken chooses a generator method by TokenKind and takes its arguments from a string-keyed
 * dictionary. Each helper returns null when the dictionary is null or lacks a key it needs.
 * Req_Active and Req_AddScore each create one proxy per token.
 */
using System;
using System.Collections.Generic;

using Melnolio.Credit.MelnolioCertificateTokenGen;

namespace Melnolio.Credit.Common
{
    public class TokenProxy
    {
        private CTokenGen TokenGen = CTokenGen.getInstance();

        public TokenProxy()
        {
            TokenGen.start(MelnolioConfig.AppId, MelnolioConfig.AppSecret, MelnolioConfig.GetDeviceUniqueID());
        }

        /// <summary>
        /// 获取相应类型的Token令牌
        /// </summary>
        /// <param name="kind">Token类型</param>
        /// <param name="paramDict">参数字典</param>
        /// <returns>Token令牌</returns>
        public string GetToken(TokenKind kind, Dictionary<string,object> paramDict = null)
        {
            // A kind that matches none of the cases below returns this initial string unchanged.
            string token = "1234567890";
            switch (kind)
            {
                case TokenKind.Active:
                    token = GetToken_Active(paramDict);
                    break;
                // GetAppConfig and GetQueryScore both use getQueryScoreCodeToken and ignore
                // paramDict, so null is accepted for them.
                case TokenKind.GetAppConfig:           //参数为空
                    token = TokenGen.getQueryScoreCodeToken();
                    break;
                case TokenKind.GetForms:
                    token = GetToken_GetForm(paramDict);
                    break;
                case TokenKind.ReportShowBanner:
                    token = GetToken_ShowBanner(paramDict);
                    break;
                case TokenKind.GetQueryScore://参数为空
                    token = TokenGen.getQueryScoreCodeToken();
                    break;
                case TokenKind.AddScore:
                    token = GetToken_AddScore(paramDict);
                    break;
                case TokenKind.QueryAppList:
                    token = GetToken_QueryAppList(paramDict);
                    break;
            }
            return token;
        }
        /// <summary>
        /// 激活Token令牌,获取令牌参数为sysVer:String类型
        /// </summary>
        /// <param name="paramDict"></param>
        /// <returns>获取激活Token令牌失败时令牌为NULL</returns>
        private string GetToken_Active(Dictionary<string, object> paramDict)
        {
            string token = null;
            if (paramDict != null && paramDict.ContainsKey("sysVer"))
            {
                // A sysVer value that is not a string becomes null through as, and that null is
                // passed to getActiveToken.
                string sysVer = paramDict["sysVer"] as string;
                token = TokenGen.getActiveToken(sysVer);
            }
            return token;
        }

        /// <summary>
        /// 获取Form & Token令牌，请求参数为model(String),width(int),height(int),adcount(int)等
        /// </summary>
        /// <param name="paramDict"></param>
        /// <returns>获取Form & Token令牌失败时令牌为NULL</returns>
        private string GetToken_GetForm(Dictionary<string,object> paramDict)
        {
            string token = null;

            // All four keys must be present, e.g.
            // {"model":"x","adcount":3,"width":480,"height":80}. Each int cast unboxes, so a value
            // boxed as another type such as long throws InvalidCastException, and a null value
            // throws NullReferenceException.
            if (paramDict != null && paramDict.ContainsKey("model") && paramDict.ContainsKey("adcount") && paramDict.ContainsKey("width") && paramDict.ContainsKey("height"))
            {
                string model = paramDict["model"] as string;
                int adcount = (int)paramDict["adcount"];
                int width = (int)paramDict["width"];
                int height = (int)paramDict["height"];
                token = TokenGen.getGetFormsToken(model, adcount, width, height);
            }
            return token;
        }

        /// <summary>
        /// 上报SESS & Token令牌
        /// </summary>
        /// <param name="paramDict"></param>
        /// <returns>上报SESS & Token令牌失败时令牌为NULL</returns>
        private string GetToken_ShowBanner(Dictionary<string, object> paramDict)
        {
            string token = null;
            if (paramDict != null && paramDict.ContainsKey("model"))
            {
                string model = paramDict["model"] as string;
                token = TokenGen.getShowBannerToken(model);
            }
            return token;
        }

        /// <summary>
        /// 请求Token令牌
        /// </summary>
        /// <param name="paramDict"></param>
        /// <returns></returns>
        private string GetToken_AddScore(Dictionary<string, object> paramDict)
        {
            string token = null;
            if (paramDict != null && paramDict.ContainsKey("points"))
            {
                // points must be a boxed int. Req_AddScore supplies its int ChangeValue here.
                int pointsValue = (int)paramDict["points"];
                token = TokenGen.getAwardScoreCodeToken(pointsValue);
            }
            return token;
        }

        /// <summary>
        /// 请求推荐列表Token
        /// </summary>
        /// <param name="paramDict"></param>
        /// <returns></returns>
        private string GetToken_QueryAppList(Dictionary<string, object> paramDict)
        {
            string token = null;
            if (paramDict != null && paramDict.ContainsKey("sysVer"))
            {
                string sysVer = paramDict["sysVer"] as string;
                // Uses the same sysVer key as the activation token but a different generator
                // method.
                token = TokenGen.getQueryAppListCodeToken(sysVer);
            }
            return token;
        }
    }
}
