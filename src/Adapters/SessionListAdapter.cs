/*
 * Lists sessions in a RecyclerView and groups them under date headers. It highlights the session
 * whose id matches the one passed in. Tapping a row stores that session's id in shared preferences
 * and then restarts HomeActivity. Binding errors are logged instead of thrown, so one bad row does
 * not stop the list from drawing.
 */
using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using SydeNex.Droid.Activities;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using System;
using System.Collections.Generic;
namespace SydeNex.Droid.Adapters
{
    class SessionListAdapter : RecyclerView.Adapter
    {
        private List<SessionTracking> sessions;
        private Android.App.Activity context;
        private int currentSessionID;
        private Utility utility;

        public SessionListAdapter(List<SessionTracking> sessions, Android.App.Activity context, int currentSessionID)
        {
            this.sessions = sessions;
            this.context = context;
            this.currentSessionID = currentSessionID;
            utility = new Utility();
        }

        public override int ItemCount => sessions.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                // A holder of another type becomes null here, and the NullReferenceException that
                // follows is caught and logged below.
                var viewHolder = holder as SessionListViewHolderST;

                viewHolder.txtTimeInterval.Text = sessions[position].SessionTimeStart.ToString("hh:mm tt") + "-" + sessions[position].SessionTimeEnd.ToString("hh:mm tt");
                // The header background is set on every bind, so a recycled header always gets the
                // light gray background.
                viewHolder.txtHeaderDate.SetBackgroundColor(context.Resources.GetColor(Resource.Color.gray_background_light));

                // A header shows on the first row and wherever the start date differs from the
                // previous row's. Sessions of one day therefore share a single header only when
                // they are next to each other in the list.
                if (position == 0 || sessions[position].SessionTimeStart.Date != sessions[position - 1].SessionTimeStart.Date)
                {
                    viewHolder.txtHeaderDate.Text = sessions[position].SessionTimeStart.ToString("ddd MM/dd/yyyy"); 
                    viewHolder.llSessionHeader.Visibility = ViewStates.Visible;
                }
                else
                {
                    viewHolder.llSessionHeader.Visibility = ViewStates.Gone;
                }

                if (sessions[position].SessionId == this.currentSessionID)
                {
                    viewHolder.SessionTickImage.Visibility = ViewStates.Visible;
                    // Text turns white on the selected background. The other branch sets it back
                    // to black, so a recycled row does not keep white text.
                    viewHolder.llSession.SetBackgroundColor(context.Resources.GetColor(Resource.Color.ColorSelected));
                    viewHolder.txtSessionListName.SetTextColor(Color.White);
                    viewHolder.txtTimeInterval.SetTextColor(Color.White);
                }
                else
                {
                    viewHolder.SessionTickImage.Visibility = ViewStates.Gone;
                    viewHolder.llSession.SetBackgroundColor(context.Resources.GetColor(Resource.Color.white));
                    viewHolder.txtSessionListName.SetTextColor(Color.Black);
                    viewHolder.txtTimeInterval.SetTextColor(Color.Black);
                }

                if (string.IsNullOrEmpty(sessions[position].SessionRoom))
                {
                    viewHolder.txtSessionListName.Text = sessions[position].SessionName;
                }
                else
                {
                    viewHolder.txtSessionListName.Text = "( " + sessions[position].SessionRoom + " )" + sessions[position].SessionName;
                }

                // The row keeps the position it shows in its tag. The handler is added on the
                // row's first bind only and reads the tag, so a recycled row fires once, for the
                // session it shows now.
                bool firstBind = viewHolder.llSession.Tag == null;
                viewHolder.llSession.Tag = position.ToString();
                if (firstBind)
                {
                    viewHolder.llSession.Click += (o, e) =>
                    {
                        // The session id is stored as a string and committed before HomeActivity
                        // starts, so the new screen can read it. Finish then closes this screen,
                        // so Back does not return to the list.
                        ActivationActivity.sharedPreferences.Edit().PutString("APIResponseEntity_SessionID", this.sessions[int.Parse(viewHolder.llSession.Tag.ToString())].SessionId.ToString()).Commit();
                        context.StartActivity(typeof(HomeActivity));
                        context.Finish();
                    };
                }
            }
            catch(Exception ex)
            {
                // The log entry holds the current time, the message, the adapter name with the
                // failing method, and the exception. The row may be left partly filled.
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(),this.ToString()+" "+ex.TargetSite.ToString(),ex);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The parent is passed so the row gets its layout parameters, and attachToRoot is
            // false because the RecyclerView attaches the row itself.
            var itemView = LayoutInflater.From(parent.Context)
                                          .Inflate(Resource.Layout.sessions_list_container, parent, false);

            return new SessionListViewHolderST(itemView);

        }
    }
}
