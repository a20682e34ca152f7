/*
 * Shows a panel with an optional background texture and a button label. A click hides the panel
 * and invokes the stored method name on the sender.
 */
using UnityEngine;

public class DAFinishMessage : MonoBehaviour {

	public UITextureDynamic background;
	public UILabelDynamic buttonLabel;

	private MonoBehaviour m_sender;
	private string m_message;

	public void showMessage(Texture tex, string label, MonoBehaviour sender, string message)
	{

		// While the panel is visible, a repeat call with the same label and sender is ignored and
		// the earlier texture and message are kept.
		if(gameObject.activeSelf && label == buttonLabel.TextKey && sender == m_sender)
			return;

		gameObject.SetActive(true);

		if(tex != null)
		{
			background.SetTexture(tex);
			background.gameObject.SetActive(true);
		}
		else
			background.gameObject.SetActive(false);

		buttonLabel.TextKey = label;
		m_sender = sender;
		m_message = message;

	}

	private void ButtonClicked()
	{
		gameObject.SetActive(false);

		// When the message is empty or the sender is null, the click only hides the panel.
		if(m_sender != null && m_message != string.Empty)
			m_sender.Invoke(m_message, 0f);

	}
}
