// Stand-in for the Prime31 Etcetera plug-ins (EtceteraBinding for iOS, EtceteraAndroid): this host has no mail or SMS
// account, so the availability checks answer false and a composer, alert or review prompt is only written to the log.
using UnityEngine;

public static class EtceteraBinding
{
	internal static Vector2 popoverPoint;

	public static void setPopoverPoint(float x, float y) { popoverPoint = new Vector2(x, y); }
	public static bool isSMSAvailable() { return false; }
	public static bool isEmailAvailable() { return false; }

	public static void showMailComposer(string toAddress, string subject, string body, bool isHTML)
	{
		Debug.Log("Mail composer not shown (no mail account): to '" + toAddress + "', subject '" + subject + "'");
	}

	public static void showSMSComposer(string body) { Debug.Log("SMS composer not shown (no SMS): " + body); }

	public static void showAlertWithTitleMessageAndButtons(string title, string message, string[] buttons)
	{
		Debug.Log("Alert: " + title + ": " + message + " [" + string.Join(", ", buttons ?? new string[0]) + "]");
	}

	public static void askForReview(string title, string message, string iTunesUrl)
	{
		Debug.Log("Review prompt: " + title + ": " + message + " (" + iTunesUrl + ")");
	}
}

public static class EtceteraAndroid
{
	public static bool isSMSComposerAvailable() { return false; }

	public static void showEmailComposer(string toAddress, string subject, string body, bool isHTML)
	{
		Debug.Log("Mail composer not shown (no mail account): to '" + toAddress + "', subject '" + subject + "'");
	}

	public static void showSMSComposer(string body) { Debug.Log("SMS composer not shown (no SMS): " + body); }
}
