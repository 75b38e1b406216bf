/*
 * Base for the banner view builders. A subclass overrides BuildAsync, keeps the form object in
 * data and reports through OnCompletedhandler. That method raises Completed only when there is a
 * subscriber and the argument is not null. The base BuildAsync does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Melnolio.Credit.Common;
using Melnolio.Credit.Banner.Model;


namespace Melnolio.Credit.Banner.View
{
    abstract class DisplayBuilder<T> where T : FormVO
    {
        public virtual void BuildAsync(T vo) { }

        public event EventHandler<BuildDisplayCompletedEventArgs> Completed;


        protected T data;

        protected void OnCompletedhandler(BuildDisplayCompletedEventArgs e)
        {
            if (Completed != null && e != null)
            {
                Completed(this, e);
            }
        }
    }
}
