/*
 * Opens the device's mail app with a prepared message through a send intent. SendEmail first
 * checks that some app handles the rfc822 type, then puts the recipients, subject and body into
 * intent extras. It writes each attachment to the app's external files directory and shares it
 * through a FileProvider content URI, then starts the intent with StartNewActivity. A single
 * attachment uses the plain send action, and more than one uses the multiple send action.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.OS;
using Android.App;
using Android.Content;
using Android.Text;

using Bueffeln.Controls;
using Bueffeln.Droid;
using Bueffeln.Dtos;

using Plugin.CurrentActivity;

using AndroidX.Core.Content;
using System.IO;

namespace Bueffeln.Droid
{
    public class MailHandler : IMailHandler
    {
        /// <summary>
        /// True when at least one installed activity resolves a send intent of the mail message
        /// type; SendEmail does nothing when this is false.
        /// </summary>
        public bool CanSendEmail
        {
            get
            {
                var packageManager = Application.Context.PackageManager;

                var testIntent = new Intent(Intent.ActionSend);

                testIntent.SetType("message/rfc822");
                return testIntent.ResolveActivity(packageManager) != null;
            }
        }

        public bool CanSendEmailAttachments => true;

        public bool CanSendEmailBodyAsHtml => true;

        public void SendEmail(EmailMessage email)
        {
            if (email == null)
            {
                throw new ArgumentNullException(nameof(email));
            }

            if (CanSendEmail)
            {
                var intentAction = Intent.ActionSend;

                // With two or more attachments the multiple send action is needed so that a list
                // of stream URIs can be passed; zero or one attachment keeps the plain send
                // action.
                if (email.Attachments.Count > 1)
                {
                    intentAction = Intent.ActionSendMultiple;
                }

                // create the intent
                var intent = new Intent(intentAction);

                intent.SetType("message/rfc822");

                // set the recipients
                if (email.Recipients.Count > 0)
                {
                    intent.PutExtra(Intent.ExtraEmail, email.Recipients.ToArray() as string[]);
                }

                // set the cc
                if (email.RecipientsCc.Count > 0)
                {
                    intent.PutExtra(Intent.ExtraCc, email.RecipientsCc.ToArray() as string[]);
                }

                // set the bcc
                if (email.RecipientsBcc.Count > 0)
                {
                    intent.PutExtra(Intent.ExtraBcc, email.RecipientsBcc.ToArray() as string[]);
                }

                // set the subject
                intent.PutExtra(Intent.ExtraSubject, email.Subject);

                // set the message body
                if (email.IsHtml)
                {
                    // HTML bodies are converted to styled text, so the mail app receives
                    // formatting rather than raw tags.
                    intent.PutExtra(Intent.ExtraText, Html.FromHtml(email.Message, FromHtmlOptions.ModeLegacy));
                }
                else
                {
#pragma warning disable XA0001 // Android API not available in all API levels
                    intent.PutExtra(Intent.ExtraText, email.Message);
#pragma warning restore XA0001 // Android API not available in all API levels
                }

                // Any exception while writing or sharing attachments is dropped and the mail app
                // still opens. The stream extra is set only after the loop, so a failure there
                // leaves off every attachment.
                try
                {
                    // add the attachment
                    if (email.Attachments.Count > 0)
                    {
                        var uris = new List<Android.OS.IParcelable>();

                        foreach (EmailAttachment item in email.Attachments.Cast<EmailAttachment>())
                        {
                            // convert the file into an Android usable file
                            var ExternalPath = Application.Context.GetExternalFilesDir("").AbsolutePath;

                            var path = Path.Combine(ExternalPath, item.FileName);

                            // The bytes are written to a real file so FileProvider can hand out a
                            // content URI for it; an existing file of the same name is
                            // overwritten.
                            File.WriteAllBytes(path, item.FileContent);

                            // The authority is the package name plus the provider suffix, and it
                            // must match the FileProvider declared for the app.
                            var uri = FileProvider.GetUriForFile(Android.App.Application.Context,
                                                                Android.App.Application.Context.ApplicationContext.PackageName + ".provider",
                                                                new Java.IO.File(path));

                            uris.Add(uri);
                        }

                        // Matches the action chosen above: several URIs go in as a list, and a
                        // single one goes in as one parcelable.
                        if (uris.Count > 1)
                        {
                            intent.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
                        }
                        else
                        {
                            intent.PutExtra(Intent.ExtraStream, uris[0]);
                        }
                    }
                }
                catch (Exception)
                {
                }

                // start the email app
                intent.StartNewActivity();
            }
        }

        /// <summary>
        /// Wraps the three values in an EmailMessage and sends it through the main overload.
        /// </summary>
        public void SendEmail(string to, string subject, string message)
            => SendEmail(new EmailMessage(to, subject, message));
    }
}
