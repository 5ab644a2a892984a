/*
 * Label subclasses hand their text to IMediaService on tap (dialer, e-mail, browser) and log each
 * tap to App Center Analytics. The ScrollView's two events fire only when its Trigger methods are
 * called, and the remaining subclasses add nothing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static GarriNia.CommonManager;

namespace GarriNia {
	public class PhoneLabel : Label_Regular {
		private string number;
		/// <summary>
		/// Hides Label.Text with new, so only assignments made through a PhoneLabel reference
		/// update number; setting Text through the Label base type leaves number as it was.
		/// </summary>
		public new string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				number = value;
				// Keeps the shown text but strips every non-digit from the dialed copy, so "+1
				// (555) 010" becomes "1555010". The i-- makes the loop recheck the character that
				// slides into index i.
				for (int i = 0; number != null && i < number.Length; i++)
				{
					if (!char.IsDigit(number[i]))
					{
						number = number.Remove(i--, 1);
					}
				}
			}
		}

		public PhoneLabel ()
		{
			TextColor = ((Color)Xamarin.Forms.Application.Current.Resources["EvtalinBlue"]);
			var tap = new TapGestureRecognizer();
			tap.Tapped += (sender, e) => {
				DependencyService.Get<IMediaService>().CallPhoneNumber(number);
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Phone Label Pressed", new Dictionary<string, string>
					{
						{ "Number", number ?? string.Empty },
					});
			};
			GestureRecognizers.Add(tap);
		}
	}

	public class EmailLabel : Label_Regular {
		public EmailLabel ()
		{
			TextColor = ((Color)Xamarin.Forms.Application.Current.Resources["EvtalinBlue"]);
			var tap = new TapGestureRecognizer ();
			tap.Tapped += (sender, e) => {
				DependencyService.Get<IMediaService>().SendEmail(this.Text,"","");
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Email Label Pressed", new Dictionary<string, string>
					{
						{ "Email Address", this.Text },
					});
			};
			GestureRecognizers.Add (tap);
		}
	}

	public class WebsiteLabel : Label_Regular {
		public WebsiteLabel ()
		{
			TextColor = ((Color)Xamarin.Forms.Application.Current.Resources["EvtalinBlue"]);
			var tap = new TapGestureRecognizer ();

			tap.Tapped += (sender, e) => {
				var cie = new CultureInfoExtended(Plugin.Multilingual.CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName);
				// Line breaks in the text are dropped, and the current language's LCID is appended
				// as langType, taken from a CultureInfoExtended built on the two-letter language
				// name.
				DependencyService.Get<IMediaService>().OpenUrl(this.Text.Replace("\n","") + "?langType="+cie.LCID);
				Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Website Label Pressed", new Dictionary<string, string>
					{
						{ "URL", this.Text.Replace("\n","")+"?langType="+cie.LCID },
					});
			};

			this.GestureRecognizers.Add (tap);
		}
	}

	public class NoHelperEntry : Entry {
		public NoHelperEntry(): base() {}
	}

	/// <summary>
	/// Inside the GarriNia namespace this name shadows Xamarin.Forms.ScrollView, so VideoScrollView
	/// derives from this class.
	/// </summary>
	public class ScrollView : Xamarin.Forms.ScrollView {
		public event EventHandler ReachedTopOfPage;
		public event EventHandler NegativeScrollOccurred;

		public ScrollView (): base() {}

		public void TriggerTopOfPage() {
			if(this.ReachedTopOfPage != null) {
				this.ReachedTopOfPage(this, EventArgs.Empty);
			}
		}

		public void TriggerNegativeScroll() {
			if(this.NegativeScrollOccurred != null) {
				this.NegativeScrollOccurred(this, EventArgs.Empty);
			}
		}
	}

	public class FormattedLabel : Label {
		public FormattedLabel() {
		}
	}

	public class VideoScrollView : ScrollView {
		public VideoScrollView() { }
	}
}
