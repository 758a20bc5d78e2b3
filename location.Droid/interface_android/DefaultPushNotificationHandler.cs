/*
 * Receives push payloads through the plugin's `IPushNotificationHandler` and turns each one into
 * an Android notification. `OnReceived` reads title, body and image address, filling in fixed text
 * for missing ones, and passes them to `noti`. `noti` builds a notification that opens
 * `MainActivity`, adds expandable text, and tries to download the image, store it on external
 * storage and show it as a big picture. A static counter gives each posted notification its own
 * id. `ResolveLocalizedParameters` can swap in title and body taken from string resources named in
 * the payload.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Support.V4.App;
using Plugin.FirebasePushNotification.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using System.IO;
using Android.OS;
using System.Net.Http;

namespace location.Droid.interface_android
{
    public class DefaultPushNotificationHandler : IPushNotificationHandler
    {
        /// <summary>
        /// Shared by all instances. It is used as the id of each posted notification and then
        /// incremented, so a new notification does not replace an earlier one that uses a different
        /// id.
        /// </summary>
        public static int inc = 0;
        public const string DomainTag = "DefaultPushNotificationHandler";

        /// <summary>
        /// Payload keys. `OnReceived` reads `TitleKey`, `BodyKey` and `image_url_key`.
        /// </summary>
        public const string TitleKey = "title";
        public const string TextKey = "text";
        public const string SubtitleKey = "subtitle";
        public const string MessageKey = "message";
        public const string BodyKey = "body";
        public const string AlertKey = "alert";
        public const string IdKey = "id";
        public const string TagKey = "tag";
        public const string ActionKey = "click_action";
        public const string CategoryKey = "category";
        public const string SilentKey = "silent";
        public const string ActionNotificationIdKey = "action_notification_id";
        public const string ActionNotificationTagKey = "action_notification_tag";
        public const string ActionIdentifierKey = "action_identifier";
        public const string ColorKey = "color";
        public const string IconKey = "icon";
        public const string SoundKey = "sound";
        public const string image_url_key = "img_url";
        public const string PriorityKey = "priority";
        public const string ChannelIdKey = "android_channel_id";

        int n = 0;
        public void OnOpened(NotificationResponse response)
        {

        }

        /// <summary>
        /// TryGetValue leaves the out variable null when a key is absent, and a key stored with a
        /// null value ends the same way. For example, a payload holding only title "Hi" yields
        /// title "Hi", text "Sample Alerts Description" and a null image, which `noti` treats as
        /// having no picture.
        /// </summary>
        public async void OnReceived(IDictionary<string, object> parameters)

        {
            parameters.TryGetValue(TitleKey, out object title);
            parameters.TryGetValue(BodyKey, out object text);
            parameters.TryGetValue(image_url_key, out object image_url);
            string title_ = "";
            string text_ = "";
            string img_url = "";
            if (title == null)
            {
                title_ = "Sample Alerts";
            }
            else
            {
                title_ = title.ToString();
            }

            if (text == null)
            {
                text_ = "Sample Alerts Description";
            }
            else
            {
                text_ = text.ToString();
            }

            if (image_url == null)
            {
                img_url = null;
            }
            else
            {
                img_url =  image_url.ToString();
            }
            noti(title_, text_, img_url);

        }

        void ResolveLocalizedParameters(NotificationCompat.Builder notificationBuilder, IDictionary<string, object> parameters)
        {
            // Finds a string resource by name in the app package. Null arguments are dropped, and
            // the rest are wrapped as Java strings to fill the format placeholders; with no
            // arguments, an empty array is passed instead. A format mismatch returns null, so the
            // caller keeps whatever text the builder already has.
            string getLocalizedString(string name, string[] arguments)
            {
                var context = notificationBuilder.MContext;
                Android.Content.Res.Resources res = context.Resources;
                int resId = res.GetIdentifier(name, "string", context.PackageName);

                Java.Lang.Object[] javaArgs =
                    arguments?.Where(it => it != null).Select(it => (Java.Lang.Object)new Java.Lang.String(it))
                              .ToArray();

                try
                {
                    return res.GetString(resId, javaArgs ?? new Java.Lang.Object[] { });
                }
                catch (Java.Util.UnknownFormatConversionException)
                {
                    return null;
                }
            }

            if (parameters.TryGetValue("title_loc_key", out var objTitleLocKey))
            {
                // Arguments are used only when stored as a `string[]`; any other type becomes
                // null, so the resource is formatted with no arguments.
                parameters.TryGetValue("title_loc_args", out var objTitleLocArgs);

                string title = getLocalizedString(objTitleLocKey.ToString(), objTitleLocArgs as string[]);
                if (title != null)
                {
                    notificationBuilder.SetContentTitle(title);
                }
            }

            if (parameters.TryGetValue("body_loc_key", out var objBodyLocKey))
            {
                parameters.TryGetValue("body_loc_args", out var objBodyLocArgs);

                string text = getLocalizedString(objBodyLocKey.ToString(), objBodyLocArgs as string[]);
                if (text != null)
                {
                    notificationBuilder.SetContentText(text);
                }
            }
        }

        public void OnError(string error)
        {
        }


        /// <summary>
        /// Empty hook that derived classes can override.
        /// </summary>
        public virtual void OnBuildNotification(NotificationCompat.Builder notificationBuilder, IDictionary<string, object> parameters)
        {

        }

        /// <summary>
        /// The whole build and post sits inside one try. Any failure before `Notify` means nothing
        /// is shown and the counter does not advance.
        /// </summary>
        public async void noti(string title, string text, string img_path)
        {
            try
            {
                Context context = Android.App.Application.Context;
                var intent = new Intent(context, typeof(MainActivity));
                // ClearTop brings an existing `MainActivity` to the front instead of stacking
                // another copy on top of it. OneShot lets the PendingIntent fire only once.
                intent.AddFlags(ActivityFlags.ClearTop);
                PendingIntent pendingIntent = PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.OneShot);

                var notificationBuilder = new Notification.Builder(context)
                .SetSmallIcon(Resource.Drawable.icon)
                .SetContentTitle(title)
                .SetContentText(text)
                .SetAutoCancel(true)
                .SetDefaults(NotificationDefaults.Sound)
                .SetContentIntent(pendingIntent);
                // Replaces the sound-only defaults set in the chain above with sound plus
                // vibration; the next line then sets the default ringtone as the sound.
                notificationBuilder.SetDefaults(NotificationDefaults.Sound | NotificationDefaults.Vibrate);
                notificationBuilder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Ringtone));
                // BigTextStyle lets a long body expand beyond one line. It is applied only on API
                // 16 and later.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                {
                    var bigtextstyleNotification = new Notification.BigTextStyle();
                    bigtextstyleNotification.BigText(text);                 
                    notificationBuilder.SetStyle(bigtextstyleNotification);
                }
                // Android 8 and later post notifications through a channel; this fixed id is the
                // one used here.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    notificationBuilder.SetChannelId("DefaultChannel");
                }
                // When the download succeeds, BigPictureStyle replaces the BigTextStyle set above,
                // and the body moves into the summary text.
                if (img_path != null)
                {
                    //get the image from url
                    byte[] byt = null;
                    Android.App.Notification.BigPictureStyle picStyle = new Android.App.Notification.BigPictureStyle();

                    // An InSampleSize of 2 decodes the image at half its width and height; for
                    // example, 1200x800 becomes 600x400.
                    var options = new BitmapFactory.Options
                    {
                        InSampleSize = 2
                    };
                    // Keeps the text after the last '/'; "a/b/cat.jpg" gives "cat.jpg". With no
                    // '/', LastIndexOf returns -1, so the whole string is kept.
                    var filename = img_path.Substring(img_path.LastIndexOf('/') + 1);


                    // A picture that cannot be fetched or stored leaves the notification without it.
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            byt = await client.GetByteArrayAsync(img_path);

                        }

                    
                        // Mkdirs also creates any missing parent folders under external storage.
                        Java.IO.File folderPath = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath +
                          "/Receiving/media/image");
                        if (!folderPath.Exists())
                        {
                            folderPath.Mkdirs();
                        }
                        string folder = folderPath.ToString();


                        var path = System.IO.Path.Combine(folder, filename);

                        // The bytes go to disk first and are then decoded from that file. A later
                        // image with the same name overwrites the earlier file.
                        System.IO.File.WriteAllBytes(path, byt);
                        picStyle.BigPicture(BitmapFactory.DecodeFile(path, options));
                        picStyle.SetSummaryText(text);

                        notificationBuilder.SetStyle(picStyle);
                    }
                    catch (Exception) { }
                }
                var notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
                // Posts the notification under the current counter value, then advances the
                // counter so the next notification gets a new id.
                notificationManager.Notify(inc, notificationBuilder.Build());
                inc++;
            }
            catch (Exception ee) { }
        }

    
    }
}
