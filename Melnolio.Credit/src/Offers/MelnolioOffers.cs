/*
 * Opens the offers and feedback screens and queries or changes the user's points. ShowOffers and
 * ShowFeedback only run a task. Each score method builds a new request and attaches two lambdas
 * that fill one per-call event-args object, then returns before the reply arrives. On success a
 * lambda unboxes the reply's Result as an int; on failure it sets only IsSuccess to false. Either
 * way the result goes out through a private helper that checks for subscribers, so the instance
 * shares nothing between calls but its event subscriptions.
 */
using System;
using Melnolio.Credit.Task;
using Melnolio.Credit.Web;
using System.Windows;

namespace Melnolio.Credit.Offers
{
    /// <summary>
    /// Public entry point for offers, feedback and the user's points; each async call raises its
    /// own Completed event exactly once.
    /// </summary>
    public class MelnolioOffers
    {
        /// <summary>
        /// Raised once per QueryScoresAsync call; Scores is filled only when IsSuccess is true.
        /// </summary>
        public event EventHandler<QueryScoresEventArgs> QueryScoresCompleted;

        public event EventHandler<AddScoresEventArgs> AddScoresCompleted;

        public event EventHandler<SubScoresEventArgs> SubScoresCompleted;

        public void ShowOffers()
        {
            new ShowWebOfferViewTask().Execute();
        }

        public void ShowFeedback()
        {
            new ShowFeedbackTask().Execute();
        }

        public void QueryScoresAsync()
        {
            // A new request per call keeps overlapping calls from sharing handlers or results.
            Req_GetScore queryReq = new Req_GetScore();

            // Both lambdas capture this one instance, so whichever of Succeed or Failed runs
            // reports through the same object.
            QueryScoresEventArgs queryScoreEventArgs = new QueryScoresEventArgs();
            // Result is unboxed straight to int, so the request must return a boxed int on
            // success.
            queryReq.Succeed += (object sender, MelnolioWebResponseEventArgs e) =>
            {
                int currentScores = (int)e.Result;

                queryScoreEventArgs.IsSuccess = true;
                queryScoreEventArgs.Scores = currentScores;
                OnQueryScoresEventHandler(queryScoreEventArgs);
            };

            queryReq.Failed += (object sender, MelnolioWebResponseEventArgs e) =>
            {
                queryScoreEventArgs.IsSuccess = false;
                OnQueryScoresEventHandler(queryScoreEventArgs);
            };

            queryReq.BeginAsync();
        }

        /// <summary>
        /// addNum is ushort, so one call adds between 0 and 65535 points.
        /// </summary>
        public void AddScoresAsync(ushort addNum)
        {
            Req_AddScore posReq = new Melnolio.Credit.Web.Req_AddScore();
            posReq.ChangeValue = addNum;

            // AddNum is set before sending, so a handler sees the requested amount even when the
            // call fails.
            AddScoresEventArgs addScoreEventArgs = new AddScoresEventArgs() { AddNum = addNum };
            posReq.Succeed += (object sender, MelnolioWebResponseEventArgs e) =>
            {
                // CurrentScores comes from the server reply and is not worked out from addNum on
                // the client.
                int currentScores = (int)e.Result;
                addScoreEventArgs.IsSuccess = true;
                addScoreEventArgs.CurrentScores = currentScores;
                OnAddScoresEventHandler(addScoreEventArgs);
            };

            posReq.Failed += (object sender, MelnolioWebResponseEventArgs e) =>
            {
                addScoreEventArgs.IsSuccess = false;
                OnAddScoresEventHandler(addScoreEventArgs);
            };

            posReq.BeginAsync();
        }

        public void SubScoresAsync(ushort subNum)
        {
            Req_AddScore negativeReq = new Melnolio.Credit.Web.Req_AddScore();
            // Subtraction reuses the add request with a negated value; ushort widens to int, so 10
            // becomes -10 and no overflow is possible.
            negativeReq.ChangeValue = -subNum;

            // SubNum keeps the positive amount the caller passed, while the request carries the
            // negated value; for example, 10 is stored here and -10 is sent.
            SubScoresEventArgs subScoreEventArgs = new SubScoresEventArgs() { SubNum = subNum };
            negativeReq.Succeed += (object sender, MelnolioWebResponseEventArgs e) =>
            {
                int currentScores = (int)e.Result;
                subScoreEventArgs.IsSuccess = true;
                subScoreEventArgs.CurrentScores = currentScores;
                OnSubScoresEventHandler(subScoreEventArgs);
            };

            negativeReq.Failed += (object sender, MelnolioWebResponseEventArgs e) =>
            {
                subScoreEventArgs.IsSuccess = false;
                OnSubScoresEventHandler(subScoreEventArgs);
            };

            negativeReq.BeginAsync();
        }

        /// <summary>
        /// All three helpers follow the same pattern: they do nothing when no handler is attached
        /// or when the args are null.
        /// </summary>
        private void OnQueryScoresEventHandler(QueryScoresEventArgs e)
        {
            // Results are dropped silently when no one has subscribed.
            if (QueryScoresCompleted != null && e != null)
            {
                QueryScoresCompleted(this, e);
            }
        }

        private void OnAddScoresEventHandler(AddScoresEventArgs e)
        {
            if (AddScoresCompleted != null && e != null)
            {
                AddScoresCompleted(this, e);
            }
        }

        private void OnSubScoresEventHandler(SubScoresEventArgs e)
        {
            if (SubScoresCompleted != null && e != null)
            {
                SubScoresCompleted(this, e);
            }
        }
    }
}
