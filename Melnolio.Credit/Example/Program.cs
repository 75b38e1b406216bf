/*
 * Drives the credit library end to end from the console. It starts a phone application and the
 * manager's Init through the host, then polls the stored activation flag. Next it queries, adds
 * and subtracts points one at a time, each call waiting on an event that its completion handler
 * sets. Last it opens the offer wall and the feedback page.
 */
using System;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Host;
using Melnolio.Credit.Common;
using Melnolio.Credit.Offers;

namespace Example
{
    /// <summary>
    /// Calls the library as an app does: Init, then the points, the offer wall and the feedback page.
    /// Usage: Example ADD SUB (the points to add, then to subtract).
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            // Both arguments are required and must be whole numbers from 0 to 65535; a missing or
            // bad one throws before anything starts.
            ushort add = ushort.Parse(args[0]);
            ushort sub = ushort.Parse(args[1]);
            // One auto-reset event serves all three calls: each completion handler sets it and the
            // matching WaitOne consumes it, so the calls have to stay one at a time.
            AutoResetEvent done = new AutoResetEvent(false);
            MelnolioOffers offers = new MelnolioOffers();
            offers.QueryScoresCompleted += (s, e) => { Console.WriteLine("QueryScores: " + (e.IsSuccess ? "balance " + e.Scores : "failed")); done.Set(); };
            offers.AddScoresCompleted += (s, e) => { Console.WriteLine("AddScores " + add + ": " + (e.IsSuccess ? "balance " + e.CurrentScores : "failed")); done.Set(); };
            offers.SubScoresCompleted += (s, e) => { Console.WriteLine("SubScores " + sub + ": " + (e.IsSuccess ? "balance " + e.CurrentScores : "failed")); done.Set(); };
            PhoneHost.Output += Console.WriteLine;

            PhoneHost.Invoke(() =>
            {
                new Application().RootVisual = new PhoneApplicationFrame();
                new MelnolioManager().Init();
            });
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            bool actived = false;
            // Polls every 100 ms, at most 100 times (about 10 s), until a true isActived flag has
            // been stored.
            for (int i = 0; i < 100 && !actived; i++)
            {
                Thread.Sleep(100);
                actived = settings.Contains("isActived") && (bool)settings["isActived"];
            }
            Console.WriteLine("Init: " + (actived ? "activated" : "not activated"));

            PhoneHost.Invoke(offers.QueryScoresAsync);
            // Waits at most 10 s; the result of WaitOne is not checked, so after a timeout the
            // next call goes ahead anyway.
            done.WaitOne(10000);
            PhoneHost.Invoke(() => offers.AddScoresAsync(add));
            done.WaitOne(10000);
            PhoneHost.Invoke(() => offers.SubScoresAsync(sub));
            done.WaitOne(10000);

            PhoneHost.Invoke(offers.ShowOffers);
            // Fixed pauses leave time for each page to be shown before the next call and before
            // Main returns.
            Thread.Sleep(1100);
            PhoneHost.Invoke(offers.ShowFeedback);
            Thread.Sleep(500);
        }
    }
}
