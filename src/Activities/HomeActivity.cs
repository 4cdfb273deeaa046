/*
 * Hosts the home screen and its left navigation drawer, whose entries and actions depend on the
 * mode string stored in shared preferences under "APIResponseEntity_EPMode". SetMenuBar builds the
 * drawer's items for that mode and wires taps to ListItemClicked. ListItemClicked either starts
 * another activity and finishes this one, or, for position 10, shows the mode's home fragment in
 * the content frame. That fragment is kept in a field so the three sync callbacks can ask it to
 * refresh. A broadcast receiver for the sync actions is registered in OnResume and unregistered in
 * OnPause, and back presses ask for confirmation before the process exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using SydeNex.Droid.Fragments;
using SydeNex.Droid.Helpers;

namespace SydeNex.Droid.Activities
{
    /// <summary>
    /// SingleTop reuses an instance already at the top of the task instead of stacking another, and
    /// the soft keyboard starts hidden.
    /// </summary>
    [Activity(LaunchMode = LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.StateHidden)]    
    public class HomeActivity : BaseActivity, ILeadDataSyncd, ISessionDataSyncd,IAccessDataSyncd
    {
        /// <summary>
        /// Drawer toggle from SetMenuBar; OnPostCreate, OnConfigurationChanged and
        /// OnOptionsItemSelected all use it, so SetMenuBar must have run first.
        /// </summary>
        MyActionBarDrawerToggle drawerToggle;
        /// <summary>
        /// Activity title captured in SetMenuBar and shown in the action bar while the drawer is
        /// open.
        /// </summary>
        string drawerTitle;
        string title;
        ImageButton imgButton;
        DrawerLayout drawerLayout;
        ListView drawerListView;
        TextView txtViewPageName;
        Button btnDone;
        /// <summary>
        /// Created once with the activity, so OnPause can unregister the same instance that
        /// OnResume registered.
        /// </summary>
        EVBroadCastReceiver eVBroadCastReceiver = new EVBroadCastReceiver();
        /// <summary>
        /// Holds the home fragment from the last position-10 call. It is never cleared, so once set
        /// it stays non-null for the life of the activity.
        /// </summary>
        Android.Support.V4.App.Fragment fragment;
        private IntentFilter intentFilterEvent;
        Utility utility;

        /// <summary>
        /// Layout id handed to the base class through this override.
        /// </summary>
        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.ActivityHome;
            }
        }

        /// <summary>
        /// Sets up views, portrait orientation, the drawer and fonts. Any exception is logged
        /// instead of crashing the activity.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
                utility = new Utility();
                txtViewPageName = FindViewById<TextView>(Resource.Id.txtPageName);
                // Tapping the page name calls ListItemClicked(6). Only the lead-mode home fragment
                // re-enables this view, so only there can it fire.
                txtViewPageName.Click += TxtView_Click;
                btnDone = FindViewById<Button>(Resource.Id.btnDone);

                RequestedOrientation = ScreenOrientation.Portrait;
                // Builds the drawer and shows the first screen. It needs txtViewPageName and
                // btnDone already found, because ListItemClicked uses both.
                SetMenuBar(savedInstanceState);

                TextView[] scrView = { txtViewPageName };
                Button[] btnView = { this.btnDone };
                utility.SettingFonts(null, scrView, btnView);

                // API level 21 is the first with Window.SetStatusBarColor, so older devices keep
                // their default status bar.
                if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                    Window.SetStatusBarColor(Resources.GetColor(Resource.Color.primaryColorDark));
                }
            }
            catch (System.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Registers for the lead, session and access sync broadcasts only while the activity is in
        /// the foreground.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            intentFilterEvent = new IntentFilter();

            intentFilterEvent.AddAction(AppResource.BCLeadDataSynced);
            intentFilterEvent.AddAction(AppResource.BCSessionDataSynced);
            intentFilterEvent.AddAction(AppResource.BCAccessDataSynced);

            RegisterReceiver(eVBroadCastReceiver, intentFilterEvent);         
        }


        /// <summary>
        /// Unregisters the receiver that OnResume registered. A failure here is logged and does not
        /// stop the pause.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            try
            {
                if (eVBroadCastReceiver != null)
                    UnregisterReceiver(eVBroadCastReceiver);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }


        void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Console.WriteLine(AppResource.TimerHit + DateTime.Now.ToString());
        }

        /// <summary>
        /// Forwards a page-name tap as drawer position 6 with no title text.
        /// </summary>
        void TxtView_Click(object sender, EventArgs e)
        {
            try
            {
                ListItemClicked(6, string.Empty);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Maps a zero-based drawer index to an action for the current mode. Indexes 0 and up
        /// follow the order in which SetMenuBar adds that mode's items, while 10 is not a drawer
        /// row and means "show the home fragment". An index with no case for the mode does nothing
        /// here. In lead mode, for example, index 6 starts ShowsListActivity; in the other two
        /// modes index 6 matches nothing.
        /// </summary>
        public void ListItemClicked(int position, string item)
        {
            try
            {

                // Read again on each call instead of cached, so the branch always matches the
                // stored mode. If the value is null or matches none of the first three LstEvMode
                // entries, no case runs.
                string epMode = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null);

                // Each navigation hides the Done button and disables the page-name tap. Only case
                // 10 in lead mode turns the tap back on.
                btnDone.Visibility = ViewStates.Invisible;
                txtViewPageName.Enabled = false;

                // Lead mode, with nine drawer items at indexes 0 to 8.
                if (epMode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    switch (position)
                    {
                        case 0:
                            StartActivity(typeof(AddLeadActivity));
                            // Finish removes this activity, so the new screen replaces home rather
                            // than stacking on top of it. The same applies to every case that
                            // starts an activity.
                            Finish();
                            break;

                        case 1:
                            StartActivity(typeof(LeadsListActivity));
                            Finish();
                            break;

                        case 2:
                            StartActivity(typeof(DistributionListActivity));
                            Finish();
                            break;
                        case 3:
                            StartActivity(typeof(DownloadLeadsActivity));
                            Finish();
                            break;
                        case 4:
                            StartActivity(typeof(EditQualifierActivity));
                            Finish();
                            break;
                        case 5:
                            StartActivity(typeof(ConfigurationActivity));
                            Finish();
                            break;
                        case 6:
                            StartActivity(typeof(ShowsListActivity));
                            Finish();
                            break;

                        case 7:
                            StartActivity(typeof(ProfileActivity));
                            Finish();
                            break;
                        case 8:
                            StartActivity(typeof(HelpActivity));
                            Finish();
                            break;

                        case 10:
                            // Home fragment for lead mode. Enabling the page name here lets a tap
                            // on it jump to the shows list.
                            fragment = new AddLeadFragment(this);
                            txtViewPageName.Enabled = true;
                            break;
                    }
                }
                else if (epMode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                {
                    switch (position)
                    {
                        case 0:
                            StartActivity(typeof(AddAttendeeActivity));
                            Finish();
                            break;
                        case 1:
                            StartActivity(typeof(AttendeeListActivity));
                            Finish();
                            break;
                        case 2:
                            StartActivity(typeof(ConfigurationActivity));
                            Finish();
                            break;
                        case 3:
                            StartActivity(typeof(HelpActivity));
                            Finish();
                            break;

                        case 10:
                            fragment = new ScanAttendeeFragment(this);
                            break;
                    }
                }
                else if (epMode == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                {
                    switch (position)
                    {
                        case 0:
                            StartActivity(typeof(AccessAttendeeListActivity));
                            Finish();
                            break;
                        case 1:
                            StartActivity(typeof(ConfigurationActivity));
                            Finish();
                            break;
                        case 2:
                            StartActivity(typeof(HelpActivity));
                            Finish();
                            break;

                        case 10:
                            fragment = new ScanAccessAttendeeFrament(this);
                            break;
                    }
                }

                // Because the field keeps the last fragment, this block also runs after cases that
                // start an activity, once any home fragment has been created.
                if (fragment != null)
                {
                    SupportFragmentManager.BeginTransaction()
                        .Replace(Resource.Id.content_frame, fragment)
                        .Commit();

                    // The drawer has a header view at list row 0, so the menu index is shifted up
                    // by one. For example, index 0 checks row 1.
                    drawerListView.SetItemChecked(position + 1, true);
                    // The title shown becomes the tapped item's name. Position 10 passes an empty
                    // string, so the page name is blank on the home fragment.
                    txtViewPageName.Text = title = item;
                    drawerLayout.CloseDrawers();
                }
            }
            catch (System.Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);

            }
        }

        /// <summary>
        /// Hides every action-bar item while the left drawer is open, and shows them again when it
        /// closes. The drawer events below call InvalidateOptionsMenu to trigger this.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            var drawerOpen = drawerLayout.IsDrawerOpen((int)GravityFlags.Left);
            for (int i = 0; i < menu.Size(); i++)
            {
                IMenuItem item = menu.GetItem(i);
                item.SetVisible(!drawerOpen);
            }
            return base.OnPrepareOptionsMenu(menu);
        }

        /// <summary>
        /// Syncs the toggle after state is restored so the drawer indicator matches whether the
        /// drawer is open.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            drawerToggle.SyncState();
        }

        /// <summary>
        /// Passes configuration changes to the toggle so its indicator stays in step.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            drawerToggle.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// The toggle handles the home/drawer button itself. Every other item goes to the base
        /// class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (drawerToggle.OnOptionsItemSelected(item))
                return true;
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Builds the drawer header and the mode's item list, attaches the adapter and click
        /// handler, sets up the toggle and then shows the first screen. The order of items added
        /// here defines the indexes ListItemClicked switches on, so the two must be changed
        /// together.
        /// </summary>
        public void SetMenuBar(Bundle savedInstanceState)
        {
            try
            {
                title = drawerTitle = Title;
                drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);

                drawerListView = FindViewById<ListView>(Resource.Id.left_drawer);

                ViewGroup header = (ViewGroup)LayoutInflater.Inflate(Resource.Layout.ListViewProfileHeader, drawerListView, false);
                // Header is not selectable (isSelectable false), but it still takes list row 0.
                // That is why the click handler subtracts one.
                drawerListView.AddHeaderView(header, null, false);
                imgButton = header.FindViewById<ImageButton>(Resource.Id.imgMenuBtn);
                // The header button closes the drawer.
                imgButton.Click += ImgButton_Click;

                List<MenuEntity> lstMenuItems = new List<MenuEntity>();

                // Same preference key and comparisons as in ListItemClicked. With no match, the
                // list stays empty and the drawer shows only the header.
                string epMode = ActivationActivity.sharedPreferences.GetString("APIResponseEntity_EPMode", null);

                if (epMode == ConfigEntity.LstEvMode.ElementAt(0).ToString())
                {
                    MenuEntity collectLeads = new MenuEntity
                    {
                        ItemName = AppResource.ManualLeadMenuText,
                        ItemImage = Resource.Drawable.ic_edit_icon
                    };

                    MenuEntity viewLeads = new MenuEntity
                    {
                        ItemName = AppResource.LeadListMenuText,
                        ItemImage = Resource.Drawable.leads_icon

                    };

                    MenuEntity distributionList = new MenuEntity
                    {
                        ItemName = AppResource.DistributionListMenuText,
                        ItemImage = Resource.Drawable.email_upload_icon
                    };

                    MenuEntity downLoadLeadList = new MenuEntity
                    {
                        ItemName = AppResource.DownloadLeadsMenuText,
                        ItemImage = Resource.Drawable.ic_download_list
                    };


                    MenuEntity editQualifier = new MenuEntity
                    {
                        ItemName = AppResource.EditQualifiersMenuText,
                        ItemImage = Resource.Drawable.eq
                    };

                    MenuEntity configuration = new MenuEntity
                    {
                        ItemName = AppResource.ConfigurationMenuText,
                        ItemImage = Resource.Drawable.ic_configuration_gear
                    };
                    MenuEntity ShowsList = new MenuEntity
                    {
                        ItemName = AppResource.SelectShowMenuText,
                        ItemImage = Resource.Drawable.ic_show_list
                    };

                    MenuEntity profile = new MenuEntity
                    {
                        ItemName = AppResource.ProfileMenuText,
                        ItemImage = Resource.Drawable.ic_person_black_24dp
                    };

                    MenuEntity help = new MenuEntity
                    {
                        ItemName = AppResource.HelpMenuText,
                        ItemImage = Resource.Drawable.ic_help_icon
                    };


                    // Add order gives indexes 0 to 8 in lead mode; for example, help at index 8
                    // maps to HelpActivity in case 8.
                    lstMenuItems.Add(collectLeads);
                    lstMenuItems.Add(viewLeads);
                    lstMenuItems.Add(distributionList);
                    lstMenuItems.Add(downLoadLeadList);
                    lstMenuItems.Add(editQualifier);
                    lstMenuItems.Add(configuration);
                    lstMenuItems.Add(ShowsList);
                    lstMenuItems.Add(profile);
                    lstMenuItems.Add(help);
                }

                else if (epMode == ConfigEntity.LstEvMode.ElementAt(1).ToString())
                {
                    MenuEntity collectLeads = new MenuEntity
                    {
                        ItemName = AppResource.ManualAttendeeMenuText,
                        ItemImage = Resource.Drawable.ic_edit_icon
                    };

                    MenuEntity attendees = new MenuEntity
                    {
                        ItemName = AppResource.AttendeesMenuText,
                        ItemImage = Resource.Drawable.attendee_list_icon,
                    };

                    MenuEntity configuration = new MenuEntity
                    {
                        ItemName = AppResource.ConfigurationMenuText,
                        ItemImage = Resource.Drawable.ic_configuration_gear
                    };

                    MenuEntity help = new MenuEntity
                    {
                        ItemName = AppResource.HelpMenuText,
                        ItemImage = Resource.Drawable.ic_help_icon
                    };

                    // Attendee order: 0 manual entry, 1 attendee list, 2 configuration, 3 help.
                    lstMenuItems.Add(collectLeads);
                    lstMenuItems.Add(attendees);
                    lstMenuItems.Add(configuration);
                    lstMenuItems.Add(help);
                }
                else if (epMode == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                {
                    

                    MenuEntity attendees = new MenuEntity
                    {
                        ItemName = AppResource.AttendeesMenuText,
                        ItemImage = Resource.Drawable.attendee_list_icon,
                    };

                    MenuEntity configuration = new MenuEntity
                    {
                        ItemName = AppResource.ConfigurationMenuText,
                        ItemImage = Resource.Drawable.ic_configuration_gear
                    };

                    MenuEntity help = new MenuEntity
                    {
                        ItemName = AppResource.HelpMenuText,
                        ItemImage = Resource.Drawable.ic_help_icon
                    };

                    
                    // This mode has no manual-entry item, so attendees is index 0, configuration 1
                    // and help 2.
                    lstMenuItems.Add(attendees);
                    
                    lstMenuItems.Add(configuration);
                    lstMenuItems.Add(help);
                }

                MenuAdapter adapter = new MenuAdapter(this, lstMenuItems);
                // Sets the adapter on the same ListView that drawerListView already refers to.
                FindViewById<ListView>(Resource.Id.left_drawer).Adapter = adapter;
                // args.Position counts the header as row 0. For example, tapping the first item
                // gives Position 1, which becomes index 0 with that item's name.
                drawerListView.ItemClick += (sender, args) => ListItemClicked(args.Position - 1, lstMenuItems[args.Position - 1].ItemName);

                drawerLayout.SetDrawerShadow(Resource.Drawable.drawer_shadow_cream, (int)GravityFlags.Start);
                drawerToggle = new MyActionBarDrawerToggle(this, drawerLayout,
                    Toolbar,
                    Resource.String.openDrawer, Resource.String.closeDrawer);
                // On close, only the options menu is refreshed, so the items hidden while the
                // drawer was open come back.
                drawerToggle.DrawerClosed += (o, args) =>
                {
                    InvalidateOptionsMenu();
                };

                // On open, the action bar shows the activity title saved at setup before the menu
                // is refreshed.
                drawerToggle.DrawerOpened += (o, args) =>
                {
                    SupportActionBar.Title = drawerTitle;
                    InvalidateOptionsMenu();
                };

                drawerLayout.SetDrawerListener(drawerToggle);


                // After registration, lead mode goes straight to the profile screen, which
                // finishes this activity. The other two modes show their home fragment. Without
                // the "true" extra, every mode shows the home fragment.
                if (Intent.GetStringExtra("IsRegister") == "true")
                {
                    if (epMode == ConfigEntity.LstEvMode.ElementAt(0).ToString())//Leads
                    {
                        ListItemClicked(7, AppResource.ProfileMenuText);
                    }
                    else if (epMode == ConfigEntity.LstEvMode.ElementAt(1).ToString())//Attendee
                    {
                        ListItemClicked(10, string.Empty);
                    }
                    else if (epMode == ConfigEntity.LstEvMode.ElementAt(2).ToString())
                    {
                        ListItemClicked(10, string.Empty);
                    }
                }
                else
                ListItemClicked(10, string.Empty);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        /// <summary>
        /// Close button in the drawer header.
        /// </summary>
        private void ImgButton_Click(object sender, EventArgs e)
        {
            drawerLayout.CloseDrawers();
        }

        /// <summary>
        /// Drawer list adapter. It splits the menu entries into parallel name and image lists that
        /// share the same indexes.
        /// </summary>
        public class MenuAdapter : BaseAdapter<string>
        {
            List<string> lstName;
            List<int> lstImage;
            TextView txtItemName;
            ImageView imgItem;
            Activity context;
            private Utility utility;

            public MenuAdapter(Activity context, List<MenuEntity> lstMenuItem)
            {
                this.context = context;
                lstName = lstMenuItem.Select(x => x.ItemName).ToList();
                lstImage = lstMenuItem.Select(x => x.ItemImage).ToList();
            }

            /// <summary>
            /// Row id is simply the position.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            public override string this[int position]
            {
                get { return lstName[position]; }
            }

            public override int Count
            {
                get { return lstName.Count; }
            }

            /// <summary>
            /// Reuses convertView when the list supplies one and inflates a new row only when it is
            /// null. Text, icon, size and font are set again every time, so a recycled row never
            /// keeps values from its earlier position.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View row = convertView;
                try
                {
                    string item = lstName[position];
                    if (row == null)
                    {
                        // Inflated with no parent, so the row layout's own root layout parameters
                        // are not applied against the ListView.
                        row = context.LayoutInflater.Inflate(Resource.Layout.RowMenuItem, null);
                    }
                    txtItemName = row.FindViewById<TextView>(Resource.Id.txtViewItemName);
                    imgItem = row.FindViewById<ImageView>(Resource.Id.imgViewItemImage);
                    txtItemName.Text = lstName[position];
                    imgItem.SetImageResource(lstImage[position]);
                    // Fixed 17 units for item text, with the value read as scaled pixels by
                    // TextView.TextSize.
                    txtItemName.TextSize = 17;
                    utility = new Utility();
                    utility.SettingFonts(null, new TextView[] { txtItemName }, null);
                }
                catch (System.Exception ex)
                {
                    utility = new Utility();
                    utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);
                }
                // Returns the row even if filling it failed, so the list still gets a view. That
                // view may be null if inflation itself threw.
                return row;
            }
        }

        /// <summary>
        /// One drawer entry: display text plus a drawable resource id for its icon.
        /// </summary>
        public class MenuEntity
        {
            public string ItemName { get; set; }

            public int ItemImage { get; set; }
        }

        /// <summary>
        /// Replaces the default back behaviour with a confirmation dialog, so back never just
        /// finishes home.
        /// </summary>
        public override void OnBackPressed()
        {
            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.MyAlertDialogTheme);
            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
            // The positive button carries the cancel text and does nothing beyond the dialog's own
            // dismissal.
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {
            });

            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                // Ends the whole process with exit code 0, not just this activity.
                System.Environment.Exit(0);

            });
            Dialog dialog = alert.Create();
            dialog.Show();

        }

        /// <summary>
        /// Sync callback for leads. It expects fragment to be the lead-mode AddLeadFragment: a null
        /// field raises NullReferenceException, and a fragment of another type raises
        /// InvalidCastException.
        /// </summary>
        public void LeadDataSyncd()
        {
            ((AddLeadFragment)fragment).GetLastAddedLeadDetails();
        }

        /// <summary>
        /// Sync callback for attendee sessions. It expects the ScanAttendeeFragment from attendee
        /// mode in the field.
        /// </summary>
        public void SessionDataSynced()
        {
            ((ScanAttendeeFragment)fragment).GetAttendeeCountAndLastAddedAttendeeDetails();
        }

        /// <summary>
        /// Sync callback for access data. It expects the ScanAccessAttendeeFrament from the third
        /// mode in the field.
        /// </summary>
        public void AccessDataSyncd()
        {
            ((ScanAccessAttendeeFrament)fragment).GetAttendeeCountAndLastAddedAttendeeDetails();
        }

        /// <summary>
        /// Each access resets the shared Resources configuration to defaults before returning it,
        /// so values such as the user's font scale do not affect this activity's resources.
        /// </summary>
        public override Resources Resources
        {
            get
            {
                Resources res = base.Resources;

                Configuration config = new Configuration();
                config.SetToDefaults();
                res.UpdateConfiguration(config, res.DisplayMetrics);
                return res;
            }
        }

    }
}
