/*
 * Stores banner show records in the local database through a data context opened per instance.
 * AddLog inserts one record and submits it at once. GetShowLog reads a batch and DeleteShowLog
 * deletes one, both with the same filter and order: records whose StartTime is not after now,
 * oldest first, up to count. GetAllCount counts every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Banner.Model
{
    class ShowLogDAO
    {
        /// <summary>
        /// Shared by all methods of this instance, so changes are tracked in one context.
        /// </summary>
        private MelnolioDataContext context;
        public ShowLogDAO()
        {
            //打开数据库
            this.context = MelnolioDataContext.Create();
        }


        /// <summary>
        /// Banner展示记录上报的请求数据存储至逻辑数据库
        /// </summary>
        /// <param name="showLogItem">Banner展示记录</param>
        public void AddLog(ShowLogItem showLogItem)
        {
            try
            {
                // A null record is skipped without error.
                if (showLogItem != null)
                {
                    context.ShowLogItems.InsertOnSubmit(showLogItem);
                    // Submitted per call, so each record is written on its own.
                    context.SubmitChanges();
                }
            }
            finally
            {

            }
        }

        /// <summary>
        /// 根据指定数量，删除展示记录
        /// </summary>
        /// <param name="count">数量</param>
        public void DeleteShowLog(int count)
        {
            // For example, count 3 with five qualifying rows deletes the three with the earliest
            // StartTime. Rows whose StartTime is after now are never selected.
            try
            {
                //发布日期早的才会被清除
                var deleteItemList = (from resultItem in context.ShowLogItems
                                      where resultItem.StartTime <= DateTime.Now//当前激活的
                                      orderby resultItem.StartTime ascending//发布日期早
                                      select resultItem).Take(count);

                if (deleteItemList != null)
                {
                    //删除指定展示记录
                    context.ShowLogItems.DeleteAllOnSubmit(deleteItemList);
                    context.SubmitChanges();
                }
            }
            finally
            {

            }
        }

        /// <summary>
        /// 根据指定数量获取展示记录列表
        /// </summary>
        /// <param name="count">指定数量</param>
        /// <returns>展示记录列表</returns>
        public List<ShowLogItem> GetShowLog(int count)
        {
            // The query is deferred and runs when the List constructor below enumerates it, so
            // DateTime.Now is read at that moment.
            var logItemList = (from resultItem in context.ShowLogItems
                                  where resultItem.StartTime <= DateTime.Now//当前激活的
                                  orderby resultItem.StartTime ascending//发布日期早
                                  select resultItem).Take(count);

            return new List<ShowLogItem>(logItemList);
        }

        /// <summary>
        /// 现有表中统计全部记录数量
        /// </summary>
        /// <returns>全部记录数量</returns>
        public int GetAllCount()
        {
            var logItemList = from resultItem in context.ShowLogItems
                             select resultItem;
            // Includes rows with a future StartTime, so this can exceed what GetShowLog returns
            // for the same count.
            return logItemList.Count();
        }

    }
}
