using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
/// <summary>
/// The SydeNex.Droid.Helpers namespace.
/// </summary>
namespace SydeNex.Droid.Helpers
{    /// <summary>
     /// The session list view holder st class.
     /// </summary>
    public class SessionListViewHolderST : RecyclerView.ViewHolder
    {
        public LinearLayout llSessionHeader { get; set; }//SessionHeaderLayout

        public LinearLayout llSession { get; set; }//SessionLayout

        public TextView txtHeaderDate { get; set; }

        public TextView txtTimeInterval { get; set; }

        public TextView txtSessionListName { get; set; }

        public ImageView SessionTickImage { get; set; }

       

        /// <summary>
        /// Each holder gets its own Utility. SettingFonts loads the typeface from assets on every
        /// call, so each new holder loads it again.
        /// </summary>
        readonly Utility util = new Utility();    
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionListViewHolderST"/> class.
        /// </summary>
        /// <param name="itemView">The item view.</param>
        public SessionListViewHolderST(View itemView) : base(itemView)
        {
            //DO NOT CHANGE THE CASE OF ID's
            llSession = itemView.FindViewById<LinearLayout>(Resource.Id.llSession);
            // FindViewById returns null when the layout lacks an id. SettingFonts skips null text
            // views, so a missing view only fails when it is later used.
            llSessionHeader = itemView.FindViewById<LinearLayout>(Resource.Id.llHeaderSession);
            txtHeaderDate = itemView.FindViewById<TextView>(Resource.Id.txtSesstionListHeaderDate);
            txtTimeInterval = itemView.FindViewById<TextView>(Resource.Id.txtTimeInterval);
            txtSessionListName = itemView.FindViewById<TextView>(Resource.Id.txtSesstionListName);
            SessionTickImage = itemView.FindViewById<ImageView>(Resource.Id.SessionTickImage);
            // The edit-text and button lists are null, and SettingFonts skips them.
            util.SettingFonts(null, new TextView[] { txtHeaderDate,txtSessionListName,txtTimeInterval}, null);
        }
    }    
}
