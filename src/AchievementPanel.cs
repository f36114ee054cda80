/*
 * Fills a panel with one achievement title per label and shows which of this level's medals the
 * active save holds, then bounces it in through the shared animator. A positive HangDelay makes
 * Update count it down each frame and hide the panel when it reaches zero.
 */
using UnityEngine;

public class AchievementPanel : MonoBehaviour {

	public MenuItemAnimator menuItemAnimator;
	
	public float HangDelay = 0f;
	
	public UILabel[] AchievementLabels;
	public UISprite[] MedalSprites;
	
		public void Show(int LevelID, GameSaveContainer gameSaveContainer, LevelConfig levelConfig, float hangTime) {
		
			HangDelay = hangTime;
			for (int i = 0; i < AchievementLabels.Length; i++)
			{
				AchievementLabels[i].text = NameHelper.AchievementTitle(i, levelConfig);
			}
			
			for (int i = 0; i < MedalSprites.Length; i++)
			{
				// Sprite index doubles as medal index: medal i is fully opaque only when the save
				// records it for LevelID, otherwise invisible.
				if (gameSaveContainer.ActiveSave().HasMedal(LevelID, i))
				{
					MedalSprites[i].alpha = 1;
				}
				else
				{
					MedalSprites[i].alpha = 0;
				}
			}
			
			// Set higher strength for our bounce in
			menuItemAnimator.strength = 5;
			menuItemAnimator.Show();
		}
		
		/// <summary>
		/// Sets no HangDelay, so the panel stays up until Hide is called, unless a countdown from
		/// an earlier Show is still running.
		/// </summary>
		public void Show() {
			// Set higher strength for our bounce in
			menuItemAnimator.strength = 10;
			menuItemAnimator.Show();
		}
		
		public void Hide() {
			menuItemAnimator.Hide();
		}
		
		
		void Update () {
	
			if (this.HangDelay > 0f)
			{
				this.HangDelay -= Time.deltaTime;
				if (this.HangDelay <= 0f)
				{
					// Go back to normal
					menuItemAnimator.strength = 2;
					this.Hide();
				}
			}
		}
}
