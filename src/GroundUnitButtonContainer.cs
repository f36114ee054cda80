/*
 * Collects child buttons named Button0 to Button(NumberOfButtons - 1) in Start, and on Initialize
 * assigns each one the level's ground-unit definition at the same index.
 */
using UnityEngine;
using System.Collections;

public class GroundUnitButtonContainer : MonoBehaviour {
	
	public int NumberOfButtons;
	
	private GroundUnitButton[] buttons;
	private LevelManager levelManager;
	
	// Use this for initialization
	void Start () {
		buttons = new GroundUnitButton[NumberOfButtons];
		
		for (int i = 0; i < NumberOfButtons; i++)
		{
			buttons[i] = transform.Find("Button" + i).GetComponent<GroundUnitButton>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void Initialize(LevelManager levelManager) {
	
		this.levelManager = levelManager;
		StartCoroutine(_Initialize());
	}
	
	private IEnumerator _Initialize() {
		
		// Waiting one frame lets each button's Start find its Label and Button before they are
		// written.
		yield return 0;
		
		for (int i = 0; i < NumberOfButtons; i++)
		{
			GroundUnitDefinition gud = this.levelManager.GetGroundUnitDefinition(i);
			// A slot with no definition has its button destroyed and left null.
			if (gud == null) {
				Destroy(buttons[i].gameObject);
				buttons[i] = null;
				continue;
			}
			
			// Label
			buttons[i].Label.text = gud.Cost + string.Empty;
			buttons[i].GroundUnitType = gud.GroundUnitType;
			
			buttons[i].UpdateSprite();
		}
		
	}
}
