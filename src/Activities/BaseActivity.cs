/*
 * Provides an AppCompat base activity for subclasses that supply a layout through LayoutResource.
 * OnCreate inflates that layout and, if it contains a toolbar, installs it as the support action
 * bar with up navigation. ActionBarIcon assumes that toolbar was found.
 */
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.OS;
using System;
using Android.App;
using SydeNex.Droid.Helpers;

namespace SydeNex.Droid.Activities
{
    public abstract class BaseActivity : AppCompatActivity
    {
        Utility utility;

        protected abstract int LayoutResource
        {
            get;
        }

        public Toolbar Toolbar
        {
            get;
            set;
        }

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                utility = new Utility();
                base.OnCreate(bundle);
                SetContentView(LayoutResource);
                Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
                if (Toolbar != null)
                {
                    SetSupportActionBar(Toolbar);
                    SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                    SupportActionBar.SetHomeButtonEnabled(true);
                }
            }
            catch (Java.Lang.Exception ex)
            {

                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }

        }

        protected int ActionBarIcon
        {
            // Throws if the layout had no toolbar, since Toolbar is then null.
            set { Toolbar.SetNavigationIcon(value); }
        }
    }
}
