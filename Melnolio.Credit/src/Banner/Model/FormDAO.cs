/*
 * Stores banner ad records (FormItem) for one ad size and picks which one to show next, through a
 * LINQ data context. The constructor fixes the width and height, and most queries then filter by
 * that size and by ExpireTime. IncreaseShowSequence marks a form as shown: it gives the form the
 * next value of the shared counter MelnolioConfig.MaxFormShowSequence and adds one to its
 * DisplayCount. That pushes the form to the back of LoadUseableForm's ordering. Each write method
 * saves at once with SubmitChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Banner.Model {
    class FormDAO {
        private MelnolioDataContext context;
        /// <summary>
        /// Both defaults are overwritten in the constructor, so every size filter uses the size
        /// derived from the SizeModel.
        /// </summary>
        private int adWidth = 460;
        private int adHeight = 72;
        
        public FormDAO(SizeModel sizeModel) {
            var util = new SizeModelUtil(sizeModel);
            adWidth = util.AdWidth;
            adHeight = util.AdHeight;
            context = MelnolioDataContext.Create();
        }

        //显示顺序 > 展示次数 > 过期时间
        public FormItem LoadUseableForm() {
            FormItem result = null;
            // Example: unexpired forms of this size with ShowSequence 0 and 5 give the 0 one; if
            // both are 0, the one with fewer displays wins, then the one that expires sooner.
            var resultform = context.FormItems.Cast<FormItem>()
                                .OrderBy(formItem => formItem.ShowSequence)
                                .ThenBy(formItem => formItem.DisplayCount)
                                .ThenBy(formItem => formItem.ExpireTime);
            var temp = resultform
                                .Where(formItem => formItem.Width.Equals(this.adWidth) 
                                && formItem.Height.Equals(this.adHeight)
                                && formItem.ExpireTime > DateTime.Now);
            // Returns null when no unexpired form of this size exists; Count() and
            // FirstOrDefault() each run the query.
            if ((temp != null) && (temp.Count() > 0)) {
                result = temp.FirstOrDefault();
            }

            return result;
        }

        public void IncreaseShowSequence(string formId) {
            try {
                var list = context.FormItems.Cast<FormItem>()
                                .Where(formItem => formItem.Id.Equals(formId)
                                                    && formItem.Width == adWidth
                                                    && formItem.Height == adHeight);
                if ((list != null) && (list.Count() > 0)) {
                    var result = list.FirstOrDefault();
                    // The counter is shared static state, and it is incremented before use, so the
                    // form gets a value above every one handed out so far. Example: counter 7
                    // gives this form 8. If no form matches, neither the counter nor the row
                    // changes.
                    Common.MelnolioConfig.MaxFormShowSequence++;

                    result.ShowSequence = Common.MelnolioConfig.MaxFormShowSequence;
                    result.DisplayCount += 1;
                    context.SubmitChanges();
                }
            } catch (Exception e) {
                // Failures, including a failed SubmitChanges, only go to debug output and are not
                // rethrown.
                System.Diagnostics.Debug.WriteLine(e);
            }
        }


        public int GetMaxFormShowSequence() {
            int MaxFormShowSequence = 0;
            // Looks at all rows regardless of size or expiry; returns 0 for an empty table.
            var result = context.FormItems.Cast<FormItem>().OrderByDescending(formItem => formItem.ShowSequence).FirstOrDefault();
            if (result != null) {
                MaxFormShowSequence = result.ShowSequence;
            }
            return MaxFormShowSequence;
        }

        public FormItem GetMinDisplayCountForm() {
            FormItem result = null;
            // Only forms of this size whose ShowSequence is below the shared counter qualify, so
            // the form shown most recently is left out. Among the rest, the least displayed is
            // returned. Expiry is not checked, and the result is null when none qualify.
            var temp = context.FormItems.Cast<FormItem>().OrderBy(formItem => formItem.DisplayCount)
                                .Where(formItem => formItem.Width == adWidth
                                                    && formItem.Height == adHeight
                                                    && formItem.ShowSequence < Common.MelnolioConfig.MaxFormShowSequence);
                                                    
            if ((temp != null) && (temp.Count() > 0)) {
                result = temp.FirstOrDefault();
            }

            return result;
        }

        public List<FormVO> LoadCurrentUseableFormList() {
            var factory = new FormVoFactory();
            // Unlike LoadUseableForm, this does not filter by size; it returns every unexpired
            // form, soonest expiry first, converted by FormVoFactory.
            var resultform = context.FormItems.Cast<FormItem>()
                                .OrderBy(formItem => formItem.ExpireTime)
                                .Where(formItem => formItem.ExpireTime > DateTime.Now);
            var list = resultform.Select<FormItem,FormVO>(formItem=>factory.Create(formItem));
            var result = new List<FormVO>(list);
            return result;
        }
        //获取最新的N个广告
        public List<FormVO> LoadFormOfLasted(int num) {
            var factory = new FormVoFactory();
            // "Latest" here means furthest ExpireTime first; only unexpired forms of any size are
            // included.
            var resultform = context.FormItems.Cast<FormItem>()
                                .OrderByDescending(formItem => formItem.ExpireTime)
                                .Where(formItem => formItem.ExpireTime > DateTime.Now);
            var list = resultform.Select<FormItem, FormVO>(formItem => factory.Create(formItem));

            // Example: 5 matches with num 3 give the first 3; num 5 or more gives all 5. num must
            // not be negative, since GetRange rejects a negative count.
            List<FormVO> result = (list.Count() > num)
                        ?new List<FormVO>(list)
                        .GetRange(0, num)
                        :new List<FormVO>(list);
            return result;
        }

        public void InsertOrUpdate(FormItem item) {
            // A row matches on Id plus width and height. A match only has Expire and ExpireTime
            // refreshed, so its ShowSequence, DisplayCount and content are kept. With no match,
            // the given item is inserted as is.
            var result = context.FormItems.Cast<FormItem>()
                    .Where(resultItem => item.Id.Equals(resultItem.Id)
                                        && item.Width == resultItem.Width
                                        && item.Height == resultItem.Height);
            if ((result != null) && (result.Count() > 0)) {
                var updateItem = result.FirstOrDefault();
                updateItem.Expire = item.Expire;
                updateItem.ExpireTime = item.ExpireTime;
                context.SubmitChanges();
            } else {
                context.FormItems.InsertOnSubmit(item);
                context.SubmitChanges();
            }
        }

        public void Delete(FormItem item) {
            // Matches on Id alone, so rows of every size with that Id are deleted.
            var result = context.FormItems.Cast<FormItem>().Where(resultItem => item.Id.Equals(resultItem.Id));
            if (result != null) {
                context.FormItems.DeleteAllOnSubmit(result);
                context.SubmitChanges();
            }
        }
    }
}
