/*
 * Launches the device camera to photograph one lead and then processes the saved picture. It
 * shrinks the picture to fit 600 by 600, applies its EXIF rotation to the pixels, rewrites it as
 * PNG and flags the lead's LeadScanMaster row as FalgEnum.Added. OnCreate checks that a camera app
 * exists, reads the lead id, prepares the photo folder and starts the capture. The camera writes
 * straight into the file named for the lead, which imfile keeps for OnActivityResult. Whether the
 * photo is saved or cancelled, the activity then starts HomeActivity and finishes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using SydeNex.Droid.Helpers;
using SydeNex.Droid.Model;
using Java.IO;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;

namespace SydeNex.Droid.Activities
{
    [Activity]
    public class AddPhotoActivity : Activity
    {
        private static int cameraRequest = 1888;
        #region ---------------- Properties ----------------------------

        public int LeadId { get; set; }

        #endregion


        #region ---------------------- Variables ---------------------
        /// <summary>
        /// Target file for the camera output. TakeAPicture sets it, and OnActivityResult reads it
        /// back, resizes it and overwrites it.
        /// </summary>
        private Java.IO.File imfile;
        /// <summary>
        /// Folder prepared by CreateDirectoryForPictures; TakeAPicture needs it set first.
        /// </summary>
        private Java.IO.File imdir;
        SQLiteConnection db;
        Utility utility;
        #endregion

        #region --------------- Methods Implementation ----------------

        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                base.OnCreate(bundle);
                StrictMode.SetVmPolicy(new StrictMode.VmPolicy.Builder().Build());
                SetContentView(Resource.Layout.AddPhoto);
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
                utility = new Utility();
                db = new SQLite.SQLiteConnection(utility.GetDBPath(AppResource.GaltaVelDatabaseName), true);
                // When no app can handle ActionImageCapture, nothing after this runs and the
                // activity stays open on its layout.
                if (IsThereAnAppToTakePictures())
                {
                    // Read only once a camera app is known to exist; a missing extra gives 0, so
                    // the photo is then named after 0.
                    LeadId = Convert.ToInt32(Intent.GetStringExtra("LeadId"));
                    CreateDirectoryForPictures();
                    TakeAPicture();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        private void CreateDirectoryForPictures()
        {
            try
            {
                // GetExternalFilesDir gives a folder on external storage that belongs to this app.
                // If it returns null, ToString throws, the catch logs it, and imdir stays unset.
                var photo = this.GetExternalFilesDir("LeadPhoto").ToString();
                imdir = new Java.IO.File(photo + "/"); //--- path of physical file
               
                // Mkdirs also creates any missing parent folders.
                if (!imdir.Exists())
                {
                    imdir.Mkdirs();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }



        private bool IsThereAnAppToTakePictures()
        {
            try
            {
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                // MatchDefaultOnly limits the results to activities that accept the default
                // category, which are the ones an implicit StartActivityForResult can reach.
                IList<Android.Content.PM.ResolveInfo> availableActivities = this.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
                return availableActivities != null && availableActivities.Count > 0;
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
            return false;
        }

        public void TakeAPicture()
        {
            try
            {
                // The file name is LeadId followed by AppResource.pngExtension. Lead 42 therefore
                // maps to one fixed file, and a new photo replaces the earlier one.
                imfile = new Java.IO.File(imdir, string.Format(LeadId.ToString()+AppResource.pngExtension, 0));
                var intent = new Intent(MediaStore.ActionImageCapture); //--- invoking app's camera
                Android.Net.Uri outputUri = Android.Net.Uri.FromFile(imfile);
                intent.PutExtra(MediaStore.ExtraOutput, outputUri);
                // OnActivityResult does not check request code 0; it treats any result as coming
                // from this capture.
                StartActivityForResult(intent, 0);
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                base.OnActivityResult(requestCode, resultCode, data);
                // A Canceled result skips processing. Any result other than Ok also skips it but
                // still returns to HomeActivity below.
                if (resultCode != Result.Canceled)
                {
                    if (resultCode == Result.Ok)
                    {
                        // This reads back the full-size file the camera wrote to imfile. The
                        // StreamReader is disposed once read, before the same file is rewritten
                        // below.
                        StreamReader sr = new StreamReader(imfile.AbsolutePath);
                        byte[] streamBytes = null;
                        byte[] resizedData;

                        using (var memoryStream = new MemoryStream())
                        {
                            sr.BaseStream.CopyTo(memoryStream);

                            streamBytes = memoryStream.ToArray();
                        }          
                        sr.Dispose();

                        // ResizeImage reads the EXIF tag from imfile itself. It must therefore run
                        // while the file still holds the camera's original, before the write
                        // below.
                        resizedData = ResizeImage(streamBytes, 600, 600, imfile);

                        var f = new FileOutputStream(imfile);
                        // The PNG bytes replace the original contents of the same file.
                        f.Write(resizedData);
                        f.Close();

                        // Only the LeadScanMaster row is flagged here, whatever event mode is
                        // active.
                        db.Query<LeadScanMaster>("update LeadScanMaster set Flag = ? WHERE LeadId = ?", (int)FalgEnum.Added, LeadId);

                    }

                    Intent intent = new Intent(this, typeof(HomeActivity));
                    this.StartActivity(intent);
                    this.Finish();
                }
                else
                {
                    Intent intent = new Intent(this, typeof(HomeActivity));
                    this.StartActivity(intent);
                    this.Finish();
                }
            }
            catch (Exception ex)
            {
                utility.LogError(DateTime.Now.ToString(), ex.Message.ToString(), this.ToString() + " " + ex.TargetSite.ToString(), ex);
            }
        }

        public byte[] ResizeImage(Byte[] imageData, int width, int height, Java.IO.File file)
        {

            // EXIF orientation uses the standard codes: 6 needs a 90 degree clockwise turn, 3
            // needs 180 and 8 needs 270. Any other value, including the default 0 for a missing
            // tag, leaves the matrix as the identity.
            ExifInterface exif = new ExifInterface(file.AbsolutePath);
            Matrix matrix = new Matrix();
           
            int orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, 0);

            switch (orientation)
            {
                case 6:
                    matrix.PostRotate(90);
                    break;
                case 3:
                    matrix.PostRotate(180);
                    break;
                case 8:
                    matrix.PostRotate(270);
                    break;
            }



            Bitmap originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length); //loading the file
            var originalHeight = originalImage.Height;
            var originalWidth = originalImage.Width;

            // Scaling keeps the aspect ratio: larger images shrink to fit within width by height,
            // and smaller ones keep their size. For example, an 800x400 photo becomes 600x300.
            var scale = Math.Min(1, Math.Min((double)width / originalWidth, (double)height / originalHeight));
            width = (int)Math.Round(originalWidth * scale);
            height = (int)Math.Round(originalHeight * scale);

            // Passing false scales without bilinear filtering.
            Bitmap croppedImage = Bitmap.CreateScaledBitmap(originalImage, width, height, false); //resizing it as the specified width & height

            // The rotation is applied after scaling, so an image tagged 6 or 8 swaps its width and
            // height: an 800x400 photo tagged 6 comes out 300 wide by 600 high.
            croppedImage = Bitmap.CreateBitmap(croppedImage, 0, 0, croppedImage.Width, croppedImage.Height, matrix, false);
            // PNG is lossless, so the quality value 100 does not change the output.
            using (MemoryStream ms = new MemoryStream())
            {
                //grab the compressed image as a stream of bytes
                croppedImage.Compress(Bitmap.CompressFormat.Png, 100, ms);
                //return the bytes representing the compressed image
                return ms.ToArray();
            }
        }






        #endregion

        #region  -------------- Page Life Cycle Methods-------------------

        /// <summary>
        /// Presents a popup on back button press
        /// </summary>
        public override void OnBackPressed()
        {
            // As in the note screen, confirming ends the whole process with Environment.Exit(0),
            // while the other button only closes the dialog.
            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this, Resource.Style.AlertDialogTheme);
            alert.SetTitle(AppResource.ClosingHeader);
            alert.SetMessage(AppResource.ConfirmClosing);
            alert.SetPositiveButton(AppResource.ClosingCancel, (senderAlert, args) =>
            {

            });
            alert.SetNegativeButton(AppResource.ClosingConfirm, (senderAlert, args) =>
            {
                System.Environment.Exit(0);
            });
            alert.Create().Show();
        }
        #endregion
    }
}
