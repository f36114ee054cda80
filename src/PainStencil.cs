/*
 * Shows a red damage number that rises and fades: Show resets it to its start position at full
 * opacity, and each Update eases it toward a point 0.05 higher and lowers alpha by fadeSpeed per
 * second, so at 2.0 it vanishes in half a second.
 */
using UnityEngine;

public class PainStencil : MonoBehaviour {
	private Vector3 startPos;
	private Vector3 endPos;	
	private tk2dTextMesh textMesh;
	
	public float strength = 10.0f;
	float fadeSpeed = 2.0f;
	
	void Start () {
		textMesh = GetComponent<tk2dTextMesh>();
		startPos = transform.localPosition;
		endPos = transform.localPosition + new Vector3(0.0f, 0.05f, 0.0f);
		
		textMesh.color = new Color(1,0,0,0);
		textMesh.Commit();
	}
	
	void Update () {		
		transform.localPosition = Vector3.Lerp(transform.localPosition, endPos, Time.deltaTime * strength);
		
		if(textMesh.color.a > 0.001f) {
			float a = textMesh.color.a - Time.deltaTime * fadeSpeed;
			
			if(a < 0.0f)
				a = 0.0f;
			
			textMesh.color = new Color(1,0,0,a);
			textMesh.Commit();
		}
	}
	
	public void Show(float damage)
	{
		this.transform.localPosition = startPos;
		// Casting drops the fraction, so 12.7 shows as "+12".
		textMesh.text = "+" + (int)damage;
		textMesh.color = new Color(1,0,0,1);
		textMesh.Commit();
	}
}
