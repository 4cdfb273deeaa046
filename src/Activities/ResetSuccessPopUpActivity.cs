/*
 * Shows a pop-up dialog confirming a successful reset, owned by the activity passed to its
 * constructor. OnCreate lays out and styles two text views and wires the close view. Tapping that
 * view dismisses the dialog, finishes the owning activity and starts ActivationActivity from it.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using SydeNex.Droid.Helpers;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace SydeNex.Droid.Activities
{
    [Activity(NoHistory = true)]
    public class ResetSuccessPopUpActivity : Dialog
    {
        Dialog dialog;
        TextView txtViewClose;
        TextView txtViewResetSuccessful;
        Utility utility;
        /// <summary>
        /// The owning activity, kept so the close handler can finish it and start the next activity
        /// from it.
        /// </summary>
        Activity resetSuccessContext;

        public ResetSuccessPopUpActivity(Activity context) : base(context)
        {
            resetSuccessContext = context;
        }
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                Window.RequestFeature(WindowFeatures.NoTitle);
                SetContentView(Resource.Layout.activity_reset_successpopup);
                txtViewResetSuccessful = (TextView)FindViewById(Resource.Id.txtViewResetSuccessful);
                txtViewClose = (TextView)FindViewById(Resource.Id.txtViewClose);
                txtViewClose.Click += TxtViewClose_Click;
                utility = new Utility();
                utility.SettingFonts(null, new TextView[] { txtViewResetSuccessful, txtViewClose }, null);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// The dialog is dismissed before its owner is finished, and the owner is then used as the
        /// context to launch ActivationActivity.
        /// </summary>
        private void TxtViewClose_Click(object sender, EventArgs e)
        {
            try
            {
                Dismiss();
                resetSuccessContext.Finish();
                resetSuccessContext.StartActivity(typeof(ActivationActivity));
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }
    }
}
