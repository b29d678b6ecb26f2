/*
 * Scans a QR code in portrait mode and sends its text one of two ways, chosen by the "type" extra.
 * When type is "1", the text goes back into OtherWebActivity's web view as the argument of the
 * JavaScript function named by the "yes" extra. Otherwise the text must start with a fixed login
 * prefix; the rest is sent to the server as a uuid, and a ResponseState of "1" opens
 * ScanSuActivity. OnCreate builds the scanner fragment, OnResume starts scanning, and OnPause
 * finishes the activity, so the screen lasts for one visit.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using ZXing;
using ZXing.Mobile;

namespace SolroDex.Models
{
    [Activity(Label = "ScanActivity")]
    public class ScanActivity : FragmentActivity
    {
        // UI Stuff
        ZXingScannerFragment scanFragment;

        const int request_permission_camera = 164;
        MobileBarcodeScanner scanner;
        /// <summary>
        /// Name of the JavaScript function in OtherWebActivity's web view that receives the scanned
        /// text, read from the "yes" extra.
        /// </summary>
        string callback;
        /// <summary>
        /// "1" selects the web-callback route. Any other value, including null when the extra is
        /// missing, selects the login-uuid route.
        /// </summary>
        string type;
        protected override void OnCreate(Bundle savedInstanceState)
        {

            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.scanQRcode);
            scanInit();

        }

        private void scanInit()
        {

            // Initialize the scanner first so it can track the current context
            MobileBarcodeScanner.Initialize(Application);
            //強制頁面直向
            RequestedOrientation = ScreenOrientation.Portrait;

            scanner = new MobileBarcodeScanner();

            scanFragment = new ZXingScannerFragment();
            // The fragment must be in place before OnResume calls scan, because scan calls
            // StartScanning on this same instance.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.fragment_container, scanFragment).Commit();

            callback = Intent.GetStringExtra("yes");
            type = Intent.GetStringExtra("type");
            Log.Info("myapp------------>", callback + "|" + type);

            FindViewById<Button>(Resource.Id.btnCancel).Click += (s, e) =>
            {
                Finish();
            };
        }

        protected override void OnResume()
        {
            base.OnResume();
            scan();
        }

        protected override void OnPause()
        {
            // Finishing on pause means the scan screen does not outlive being backgrounded, and
            // coming back needs a fresh launch.
            Finish();
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Stops the hide service that ScanSuActivity and other screens start, even though this
            // activity never starts it.
            Preloading.stopHideService(this);
        }
        void scan()
        {

            MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions();
            options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE, };
            // The selector only prints each offered resolution and returns null instead of
            // choosing one.
            options.CameraResolutionSelector = delegate (List<CameraResolution> availableResolutions)
            {
                foreach (var ar in availableResolutions)
                {
                    Console.WriteLine("Resolution: " + ar.Width + "x" + ar.Height);
                }
                return null;
            };
            // Start scanning
            scanFragment.StartScanning((result) =>
            {
                // A null or empty result only shows the scanCanel message. Scanning is not stopped
                // and the activity stays open.
                if (result == null || string.IsNullOrEmpty(result.Text))
                {
                    Toast.MakeText(this, GetStr.GetStrByRes("scanCanel"), ToastLength.Long).Show();
                }
                else
                {
                    // Scanning stops on every non-empty result, before either route below runs.
                    scanFragment.StopScanning();
                    string msg = result.Text;
                    if (type == "1")
                    {
                        RunOnUiThread(() => {
                            // For example, callback "onScan" and text abc produce onScan('abc').
                            // JsonConvert.ToString wraps the text in single quotes and escapes
                            // quotes and non-ASCII characters, so it arrives as one string
                            // literal.
                            OtherWebActivity.webview.EvaluateJavascript(callback + "(" + JsonConvert.ToString(msg, '\'', StringEscapeHandling.EscapeNonAscii) + ")", null);
                        });
                        Finish();
                    }
                    else
                    {
                        //確認是否為本公司QRcode
                        if (msg.IndexOf("https://login.company.example/uuid=") == 0)
                        {
                            //轉為uuid
                            string uuid = msg.Substring("https://login.company.example/uuid=".Length);

                            // Starts empty, so a failed request or an unparsable body leaves no
                            // ResponseState and the scanExpire branch runs.
                            JObject json = new JObject();
                            using HttpClient client = new HttpClient();

                            try
                            {
                                // Blocks on Result until the server answers. Any exception is
                                // swallowed by the empty catch below.
                                HttpResponseMessage response = client.GetAsync(GlobalConfig.ResourceUrl + "UpdateCache/ScanQRcode" + $"?uuid={uuid}").Result;
                                json = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                            }
                            catch (Exception)
                            {
                            }
                            // Only the exact string "1" counts as success. A missing field, any
                            // other value or a failed call all end in scanExpire.
                            if (json.GetValue("ResponseState") != null && json.GetValue("ResponseState").ToString() == "1")
                            {
                                Intent intent = new Intent(this, typeof(ScanSuActivity));
                                // ScanSuActivity reads this "uuid" extra and builds its SetUUID
                                // call from it.
                                intent.PutExtra("uuid", uuid);
                                this.StartActivity(intent);
                                RunOnUiThread(() =>
                                {
                                    Toast.MakeText(this, GetStr.GetStrByRes("scanSuccessed"), ToastLength.Short).Show();
                                });
                                Finish();
                            }
                            else
                            {
                                RunOnUiThread(() =>
                                {
                                    Toast.MakeText(this, GetStr.GetStrByRes("scanExpire"), ToastLength.Short).Show();
                                });
                                Finish();
                            }
                        }
                        else
                        {
                            RunOnUiThread(() =>
                            {
                                Toast.MakeText(this, GetStr.GetStrByRes("scanInvalid"), ToastLength.Short).Show();
                            });
                            Finish();
                        }


                    }
                }

            }, options);




        }
    }
}
