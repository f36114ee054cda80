using UnityEngine;

/// <summary>
/// A message with two buttons over the current screen. It stays hidden until Show, and a press
/// hides it and tells the user which button was hit, passing back the id given to Show.
/// </summary>
public class ModalDialog : MonoBehaviour
{
	public static ModalDialog Instance { get; private set; }

	public UILabel MessageLabel;

	public UILabel Button1Label;

	public UILabel Button2Label;

	/// <summary>
	/// The button objects; Show gives each a handler that turns its OnClick into Button1Hit or
	/// Button2Hit.
	/// </summary>
	public GameObject Button1;

	public GameObject Button2;

	private IModalDialogUser user;

	private string id;

	private void Awake()
	{
		Instance = this;

		gameObject.SetActiveRecursively(false);
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// Replaces any dialog already showing; only the latest user hears the answer.
	/// </summary>
	public void Show(string message, string button1, string button2, IModalDialogUser user, string id)
	{
		this.user = user;
		this.id = id;

		AddHandler(Button1, true);
		AddHandler(Button2, false);

		gameObject.SetActiveRecursively(true);

		MessageLabel.text = message;
		Button1Label.text = button1;
		Button2Label.text = button2;
	}

	/// <summary>
	/// Hides before telling the user, so a user that shows the dialog again from its handler
	/// keeps it showing.
	/// </summary>
	public void Button1Hit()
	{
		IModalDialogUser answered = Hide();
		if (answered != null)
		{
			answered.ModalSelectedButton1(id);
		}
	}

	public void Button2Hit()
	{
		IModalDialogUser answered = Hide();
		if (answered != null)
		{
			answered.ModalSelectedButton2(id);
		}
	}

	/// <summary>
	/// Returns the user that was waiting for the answer.
	/// </summary>
	private IModalDialogUser Hide()
	{
		IModalDialogUser waiting = user;
		user = null;

		gameObject.SetActiveRecursively(false);

		return waiting;
	}

	private void AddHandler(GameObject button, bool isButton1)
	{
		_ButtonHandler handler = button.GetComponent<_ButtonHandler>();
		if (handler == null)
		{
			handler = button.AddComponent<_ButtonHandler>();
		}

		handler.Dialog = this;
		handler.IsButton1 = isButton1;
	}

	/// <summary>
	/// Sits on a dialog button; NGUI sends it OnClick.
	/// </summary>
	public class _ButtonHandler : MonoBehaviour
	{
		[HideInInspector]
		public ModalDialog Dialog;

		public bool IsButton1;

		private void OnClick()
		{
			if (IsButton1)
			{
				Dialog.Button1Hit();
			}
			else
			{
				Dialog.Button2Hit();
			}
		}
	}
}
