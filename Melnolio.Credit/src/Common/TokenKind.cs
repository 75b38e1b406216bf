using Melnolio.Credit.Common;
namespace Melnolio.Credit.Common
{
    /// <summary>
    /// 请求的安全信道的服务器的ID
    /// </summary>
    public enum TokenKind
    {
        /// <summary>
        /// 上报活跃度，没有返回消息体。
        /// </summary>
        Active,

        /// <summary>
        /// 获得应用配置。
        /// </summary>
        GetAppConfig,

        /// <summary>
        /// 获得应用建议表单.
        /// </summary>
        GetForms,

        /// <summary>
        /// _api/score/user_score
        /// </summary>
        GetQueryScore,

        /// <summary>
        /// 给用户加分_api/score/add_user_score
        /// </summary>
        AddScore,

        /// <summary>
        /// Melnolio_ReportShowBanner
        /// </summary>
        ReportShowBanner,

        /// <summary>
        /// 查询应用推荐.
        /// </summary>
        QueryAppList
    }
}
