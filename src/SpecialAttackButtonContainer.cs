using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Holds children named "Button0" to "ButtonN-1"; NumberOfButtons must not exceed the number of
/// such children, or Find returns null and Start throws.
/// </summary>
public class SpecialAttackButtonContainer : MonoBehaviour
{
	public int NumberOfButtons;
	private SpecialAttackButton[] buttons;
	private LevelManager levelManager;

	private void Start()
	{
		buttons = new SpecialAttackButton[NumberOfButtons];
		for (int i = 0; i < NumberOfButtons; i++)
		{
			buttons[i] = transform.Find("Button" + i).GetComponent<SpecialAttackButton>();
		}
	}

	private void Update()
	{
	}

	public void Initialize(LevelManager levelManager)
	{
		this.levelManager = levelManager;
		StartCoroutine(_Initialize());
	}

	/// <summary>
	/// Waits one frame so every button's Start has fetched its widgets before Label and CostSprite
	/// are used.
	/// </summary>
	private IEnumerator _Initialize()
	{
		yield return 0;
		for (int i = 0; i < NumberOfButtons; i++)
		{
			SpecialAttackDefinition sad = levelManager.GetSpecialAttackDefinition(i);
			// A slot with no definition loses its button entirely; the array entry is nulled so
			// later code can tell, such as this loop when it runs again after a charge is used.
			if (sad == null)
			{
				if (buttons[i] != null)
					UnityEngine.Object.Destroy(buttons[i].gameObject);
				buttons[i] = null;
			}
			else
			{
				int count = levelManager.gameSaveContainer.ActiveSave().GetSpecialAttackCount(sad.SpecialAttackType);
				// A count of zero or less hides both the number and the cost sprite.
				if (count <= 0)
				{
					buttons[i].Label.text = string.Empty;
					buttons[i].CostSprite.alpha = 0f;
				}
				else
				{
					buttons[i].Label.text = count.ToString();
					buttons[i].CostSprite.alpha = 1f;
				}
				buttons[i].SpecialAttackType = sad.SpecialAttackType;
				buttons[i].UpdateSprite();
			}
		}
	}
}
