// Stand-in for Prime31's EtceteraAndroid: no native dialogs or store pages. An alert is answered at
// once, as if the user pressed its button.
public class EtceteraAndroid
{
	public static void showAlert(string title, string message, string positiveButton)
	{
		EtceteraAndroidManager.alertButtonClicked(positiveButton);
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
	}

	public static void openReviewPageInPlayStore(bool useAmazonAppStore)
	{
	}
}
