/*
 * Component holding a LangType value in its public language field.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour
{

		public LangType language;

}
