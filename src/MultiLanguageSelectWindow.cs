/*
 * Language picker window that shows its language buttons one page at a time. On enable it opens
 * the page holding the saved language, and Up and Down step through the pages with wraparound. A
 * language button applies and saves the choice and then returns to the settings window. activePair
 * is the 1-based index of the visible page, shared by all these handlers.
 */
using UnityEngine;

public class MultiLanguageSelectWindow : BaseInfoWindow
{
		public tk2dUIItem UpButton;
		public tk2dUIItem DownButton;
		public GameObject[] pairs;
		private int activePair;
		public tk2dUIItem[] buttons;

		/// <summary>
		/// Pages are numbered from 1, so page N is pairs[N - 1]. The page shown last (the first page
		/// before any) is hidden before the current language's page is shown.
		/// </summary>
		protected override void OnEnable()
		{
				pairs[Mathf.Max(activePair, 1) - 1].SetActive(false);
				activePair = GetLanguagePage();
				pairs[activePair - 1].SetActive(true);
				base.OnEnable();
				for (int i = 0; i < buttons.Length; i++)
				{
						buttons[i].OnClickUIItem += OnLanguageButtonPressed;
				}
				UpButton.OnClickUIItem += OnUpButtonPressed;
				DownButton.OnClickUIItem += OnDownButtonPressed;
				foreach (GameObject go in windowTexts)
				{
						go.GetComponent<TextMeshController>().ChangeFontOfText();
				}
		}

		/// <summary>
		/// Maps the saved language to its 1-based page, two languages per page except page 6, which
		/// holds only TR; any language not listed falls back to page 1.
		/// </summary>
		private int GetLanguagePage()
		{
				switch (UserDataHolder.Options.Language)
				{
				case LangType.AR:
						return 1;
				case LangType.EN:
						return 1;
				case LangType.DE:
						return 2;
				case LangType.FR:
						return 2;
				case LangType.IT:
						return 3;
				case LangType.JA:
						return 3;
				case LangType.KR:
						return 4;
				case LangType.PT:
						return 4;
				case LangType.RU:
						return 5;
				case LangType.ES:
						return 5;
				case LangType.TR:
						return 6;
				default:
						return 1;
				}
		}

		protected override void OnDisable()
		{
				base.OnDisable();
				for (int i = 0; i < buttons.Length; i++)
				{
						buttons[i].OnClickUIItem -= OnLanguageButtonPressed;
				}
				UpButton.OnClickUIItem -= OnUpButtonPressed;
				DownButton.OnClickUIItem -= OnDownButtonPressed;
		}

		private void OnUpButtonPressed(tk2dUIItem obj)
		{
				// Going up from page 1 wraps to the last page, pairs.Length.
				if (activePair > 1)
				{
						pairs[activePair - 1].SetActive(false);
						activePair--;
						pairs[activePair - 1].SetActive(true);
				}
				else
				{
						pairs[activePair - 1].SetActive(false);
						activePair = pairs.Length;
						pairs[activePair - 1].SetActive(true);
				}
		}

		private void OnDownButtonPressed(tk2dUIItem obj)
		{
				// Going down from the last page wraps back to page 1; e.g. with 6 pages, page 6
				// becomes page 1.
				if (activePair < pairs.Length)
				{
						pairs[activePair - 1].SetActive(false);
						activePair++;
						pairs[activePair - 1].SetActive(true);
				}
				else
				{
						pairs[activePair - 1].SetActive(false);
						activePair = 1;
						pairs[activePair - 1].SetActive(true);
				}
		}

		private void OnLanguageButtonPressed(tk2dUIItem obj)
		{
				// The pressed item must carry a LanguageButton component naming its language; the
				// stored option takes LangManager.CurrentLanguage after the change rather than the
				// requested value.
				LangType language = obj.gameObject.GetComponent<LanguageButton>().language;
				LangManager.ChangeLanguage(language);
				UserDataHolder.Options.Language = LangManager.CurrentLanguage;
				UserDataHolder.SaveOptions();
				OnWindowClose();
				AppController.GetInstance().WindowsController.ShowWindow(WindowType.Settings);
		}
}
