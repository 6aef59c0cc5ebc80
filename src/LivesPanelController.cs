/*
 * Lives display that, about once a second, advances the lives timer in UserDataHolder, redraws the
 * restore countdown and the life-count sprite, and plays a sound when the count rises. With
 * FakeInfo set it reads fake lives instead of real ones until the TaskController reports a lost
 * level.
 */
using UnityEngine;

public class LivesPanelController : MonoBehaviour
{


		#region Render data 

		private float _timer = 0;


		[SerializeField]
		private tk2dSprite
				numberSprite;

		public TextMesh TimerText;

		#endregion


		#region Fake live 
		public bool FakeInfo;

		#endregion

		#region Sound
		public AudioClip RestoreLifeClip;

		#endregion

		private int _prevLives = 0;

		public TaskController TaskController;

		private void Start ()
		{
				// In fake mode lives are recalculated first; seeding _prevLives before the first
				// redraw keeps the sound silent unless that redraw itself raises the count.
				if (FakeInfo) {
						UserDataHolder.CalculateLives ();
				}
				UserDataHolder.CalculateTimeOffer ();

				_prevLives = GetLivesData ();
				RefreshGraphics ();
		}

		private void OnEnable ()
		{
				if (this.TaskController != null) {
						this.TaskController.OnLevelLoose += this.OnLevelLoose;
				}
		}

		private void OnDisable ()
		{
				if (this.TaskController != null) {
						this.TaskController.OnLevelLoose -= this.OnLevelLoose;
				}
		}

		private void OnLevelLoose ()
		{
				FakeInfo = false;
				RefreshLives ();
		}

		private void RefreshTimer ()
		{
				// Once the timer exceeds the restore time, lives are recalculated before the
				// remaining time is computed.
				if (UserDataHolder.GetTimer() > Constants.LIVE_RESTORE_TIME) {
						UserDataHolder.CalculateLives ();
				}
				float timeValue = Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer ();
				// The cast applies before the division, so a remaining 125.7 seconds becomes 125,
				// giving 2 minutes and 5 seconds, shown as "02:05"; at maximum lives the text is
				// cleared instead.
				int minsMax = (int)timeValue / 60;
				int secondsMax = (int)timeValue % 60;

				string output = string.Empty;

				if(GetLivesData() < Constants.MAX_LIVES)
				{
					output = string.Format("{0}:{1}",minsMax.ToString("D2"),secondsMax.ToString("D2"));
				}
			

			TimerText.text = output;
		}

		private void RefreshTimerUnlimited ()
	{
	}

	private void RefreshLives ()
		{

		// Only counts 0 to 5 have sprites; any other count logs and leaves the current sprite.
		switch (GetLivesData ()) {
				case 0:
					numberSprite.SetSprite ("0_life");
						break;
				case 1:
						numberSprite.SetSprite ("1_life");
						break;
				case 2:
						numberSprite.SetSprite ("2_life");
						break;
				case 3:
						numberSprite.SetSprite ("3_life");
						break;
				case 4:
						numberSprite.SetSprite ("4_life");
						break;
				case 5:
						numberSprite.SetSprite ("5_life");
						break;
				default:
						Debug.Log ("cannot refresh live number sprite");
						break;
				}

       

		}

	

		private void Update ()
		{
				// Frame times add up until one second; the overshoot is dropped when the timer
				// resets to 0.
				if (_timer < 1) {
						_timer += Time.deltaTime;
				} else {
						RefreshGraphics ();
						_timer = 0;
				}
		}

		private void RefreshGraphics ()
		{

				

				// In unlimited state the timer advances on every refresh; otherwise only while
				// below MAX_LIVES.
				if (UserDataHolder.GetUnlimitedState()) {
						RefreshTimerUnlimited ();

						UserDataHolder.IncreaseTimer();
				} else {
		
					if(GetLivesData() < Constants.MAX_LIVES)
					{
						UserDataHolder.IncreaseTimer();
					}


						RefreshTimer ();
				}

				RefreshLives ();

				// The restore sound plays only when lives go up. A drop is stored in _prevLives
				// too, so the next refill plays it.
				if (_prevLives < GetLivesData ()) {
		
						if (UserDataHolder.Options.Sound == true) {
								tk2dUIAudioManager.Instance.Play (RestoreLifeClip);
						}
				}
				_prevLives = GetLivesData ();
		}

		private int GetLivesData ()
		{
				int lives = UserDataHolder.GetLives ();
		
				if (FakeInfo == true)
						lives = UserDataHolder.GetFakeLives ();

				return lives;
		}
}
