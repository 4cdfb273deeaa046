/*
 * Collects helpers shared across screens: applying the bundled OpenSans regular font to views,
 * checking network state, clearing text fields, building the database path, logging errors,
 * playing short sounds and matching email addresses. LogError reports the exception to App Center
 * Crashes and adds a two-line entry to a file in the documents folder. GetDBPath and the sound
 * methods send their failures through it, and other classes here call it as well. Each sound call
 * creates its own MediaPlayer, which releases itself when playback completes.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace SydeNex.Droid.Helpers
{
    public class Utility
    {
        private string docPath;
        private string fileName;
        private string db;

        /// <summary>
        /// These fields are static, so every Utility instance shares the same values for the life
        /// of the process.
        /// </summary>
        public static int LeadId = 0;
        public static int LeadsReturnTypeId = 0;
        public static List<int> LeadIDList = new List<int>();
        #region Public

        public static string pageName = string.Empty;
        public static string pageFromAddEvent = string.Empty;
        public void SettingFonts(EditText[] editTxtList, TextView[] txtViewsList, Button[] btnList)
        {
            #region OpenSans

            // The font is loaded from assets again on every call.
            Typeface tfRegular = Typeface.CreateFromAsset(Application.Context.Assets, "OpenSans-Regular.ttf");

            if (txtViewsList != null)
            {
                foreach (var txtView in txtViewsList)
                {
                    // Views tagged Heading get the same regular face; the continue only skips the
                    // second null check.
                    if (txtView != null && txtView.Tag != null && txtView.Tag.ToString() == "Heading")
                    {
                        txtView.SetTypeface(tfRegular, TypefaceStyle.Normal);
                        continue;
                    }
                    if (txtView != null)
                        txtView.SetTypeface(tfRegular, TypefaceStyle.Normal);
                }
            }

            if (btnList != null)
                foreach (var btn in btnList)
                {
                    // The button and edit-text arrays must not contain null entries, because only
                    // text view entries are null-checked.
                    btn.SetTypeface(tfRegular, TypefaceStyle.Normal);
                }

            if (editTxtList != null)
                foreach (var editTxt in editTxtList)
                {
                    editTxt.SetTypeface(tfRegular, TypefaceStyle.Normal);
                }
            #endregion OpenSans
        }

        public bool CheckInternetConnection(Activity activity)
        {
            NetworkInfo activeConnection = ((ConnectivityManager)activity.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
            // True only when there is an active network and it reports as connected; this does not
            // prove that a server can be reached.
            return (activeConnection != null) && activeConnection.IsConnected;
        }

        public void SetBlankTextFields(EditText[] alltextfields)
        {
            // The array and each entry in it must be non-null.
            foreach (EditText txt in alltextfields)
            {
                txt.Text = string.Empty;
            }
        }

        /*method used to get app data base path*/
        public string GetDBPath(string dataName)
        {
            try
            {
                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                // Path.Combine joins the documents folder and the given name, so "app.db3" becomes
                // that folder plus "/app.db3".
                db = System.IO.Path.Combine(folder, dataName);
            }
            catch (Exception ex)
            {
                LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            // If building the path fails, the field keeps its previous value, so the last path
            // built, or null, is returned.
            return db;
        }

        /*For Error logging*/
        public void LogError(String errorTime, String errorDesc, String errorSource, Exception ex)
        {
            try
            {
                // Produces one line such as "Error Time: t, Error Desc: d, Error Source: s".
                string Error = "Error Time: " + errorTime + ", " + "Error Desc: " + errorDesc + ", " + "Error Source: " + errorSource;

                Crashes.TrackError(ex);

                docPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                fileName = System.IO.Path.Combine(docPath, AppResource.ErrorLogFileName);
                // The empty second entry leaves a blank line after each logged error.
                List<string> errorDetails = (new List<string>() { Error, string.Empty });

                if (File.Exists(fileName))
                {
                    File.AppendAllLines(fileName, errorDetails.ToArray());
                }
                else
                {
                    File.WriteAllLines(fileName, errorDetails.ToArray());
                }
            }
            catch (Exception ex1)
            {
                // A failure while writing the log is only reported to Crashes and is not rethrown.
                Crashes.TrackError(ex1);
            }
        }

        /*For play sound*/
        public void PlaySuccessSound(Activity context)
        {
            MediaPlayer mediaPlayer1 = null;
            try
            {
                mediaPlayer1 = new MediaPlayer();
                // The package segment must match the installed app's package, or SetDataSource
                // fails and the error is logged.
                var path = "android.resource://" + context.PackageName + "/" + Resource.Raw.Beep;
                var uri = Android.Net.Uri.Parse(path);
                mediaPlayer1.SetDataSource(context, uri);
                mediaPlayer1.SetAudioStreamType(Android.Media.Stream.Music);
                // Prepare runs synchronously, so the sound is ready before Start is called.
                mediaPlayer1.Prepare();
                mediaPlayer1.Start();
                // The handler releases the player when playback ends; on success this is the only
                // place the player is released.
                mediaPlayer1.Completion += MediaPlayer1_Completion;
            }
            catch (Exception ex)
            {
                // A player that failed to set up or start is released here, as it never completes.
                mediaPlayer1?.Release();
                LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);
            }

        }

        /*
         * A method to handle event released
         */
        private void MediaPlayer1_Completion(object sender, EventArgs e)
        {
            // The sender is the player that finished, so each call releases only its own player.
            var mediaPlayer = (MediaPlayer)sender;

            if (mediaPlayer != null)
            {
                mediaPlayer.Release();
            }
        }

        /*Play sound when QR code scanned*/
        public void PlayScannedSound(Activity context)
        {
            MediaPlayer mediaPlayer1 = null;
            try
            {
                mediaPlayer1 = new MediaPlayer();
                // Follows the same flow as PlaySuccessSound but plays a different raw resource.
                var path = "android.resource://" + context.PackageName + "/" + Resource.Raw.BerenroZoNoise;
                var uri = Android.Net.Uri.Parse(path);
                mediaPlayer1.SetDataSource(context, uri);
                mediaPlayer1.SetAudioStreamType(Android.Media.Stream.Music);
                mediaPlayer1.Prepare();
                mediaPlayer1.Start();
                mediaPlayer1.Completion += MediaPlayer_Completion;

            }
            catch (Exception ex)
            {
                // A player that failed to set up or start is released here, as it never completes.
                mediaPlayer1?.Release();
                LogError(DateTime.Now.ToString(), ex.Message.ToString(), ToString() + " " + ex.TargetSite.ToString(), ex);
            }

        }

        private void MediaPlayer_Completion(object sender, EventArgs e)
        {
            var mediaPlayer = (MediaPlayer)sender;

            if (mediaPlayer != null)
            {
                mediaPlayer.Release();
            }
        }

        /*For validate email*/
        public bool IsValidEmail(string strValue)
        {
            string patternEmailValidate = "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$";
            Regex regExpEmailValidate = new Regex(patternEmailValidate);
            Match match = regExpEmailValidate.Match(strValue);
            return match.Success;
        }

        #endregion Public
    }
}
