/*
 * Settings panel driven by the animator's "active" bool. The settings button toggles the panel
 * open or closed and raises OnClickSettingsButton, while the music, sound and exit buttons close
 * it. Music and sound clicks first flip, save and redraw their option; only music also notifies
 * AppController. Button subscriptions last from OnEnable to OnDisable.
 */
using System;
using UnityEngine;

public class SettingsPanelController : MonoBehaviour
{

		public tk2dUIItem SettingsButton;
		public Animator SettingsAnimator;
		public tk2dUIItem MusicButton;
		public tk2dUIItem SoundButton;
		public tk2dUIItem ExitButton;
		public GameObject MusicLine;
		public GameObject SoundLine;
		private const string ACTIVE = "active";

		public event Action <tk2dUIItem> OnClickSettingsButton;

		private void Start ()
		{
				RefreshGraphics ();
		}

		private void OnEnable ()
		{
				SettingsButton.OnClickUIItem += this.OnSettingsButtonPressed;
				MusicButton.OnClickUIItem += this.OnMusicButtonPressed;
				SoundButton.OnClickUIItem += this.OnSoundButtonPressed;
				ExitButton.OnClickUIItem += this.OnExitButtonPressed;
		}

		private void OnDisable ()
		{
				SettingsButton.OnClickUIItem -= this.OnSettingsButtonPressed;
				MusicButton.OnClickUIItem -= this.OnMusicButtonPressed;
				SoundButton.OnClickUIItem -= this.OnSoundButtonPressed;
				ExitButton.OnClickUIItem -= this.OnExitButtonPressed;
		}

		private void OnSettingsButtonPressed (tk2dUIItem obj)
		{
				// The event is raised after the bool is flipped, so IsActiveNow read in a handler
				// gives the new state.
				if (SettingsAnimator.GetBool (ACTIVE) == true) {
						SettingsAnimator.SetBool (ACTIVE, false);
				} else {
						SettingsAnimator.SetBool (ACTIVE, true);
				}

				if (OnClickSettingsButton != null) {
						OnClickSettingsButton (obj);
				}
		}

		public bool IsActiveNow ()
		{
				return SettingsAnimator.GetBool (ACTIVE);
		}

		private void OnMusicButtonPressed (tk2dUIItem obj)
		{
				UserDataHolder.Options.Music = !UserDataHolder.Options.Music;

				UserDataHolder.SaveOptions ();

				AppController.GetInstance ().ReportMusicSettingsChanges ();

				RefreshGraphics ();
		
				SettingsAnimator.SetBool (ACTIVE, false);
		}

		private void OnSoundButtonPressed (tk2dUIItem obj)
		{
				UserDataHolder.Options.Sound = !UserDataHolder.Options.Sound;

				UserDataHolder.SaveOptions ();

				RefreshGraphics ();
		
				SettingsAnimator.SetBool (ACTIVE, false);
		}

		private void RefreshGraphics ()
		{
				// Each strike line is shown while its option is off and hidden while it is on.
				MusicLine.SetActive (!UserDataHolder.Options.Music);
		
				SoundLine.SetActive (!UserDataHolder.Options.Sound);
		}

		private void OnExitButtonPressed (tk2dUIItem obj)
		{
				SettingsAnimator.SetBool (ACTIVE, false);
		}
}
